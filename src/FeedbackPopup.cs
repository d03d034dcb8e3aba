/*
 * Modal window with an empty context type and no behaviour of its own.
 */
using UnityEngine;
using CymeVik;

public class FeedbackPopup : ModalWindow<FeedbackPopup.FeedbackPopupContext>
{
    public class FeedbackPopupContext
    {
    }
}
