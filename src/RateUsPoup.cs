/*
 * Rating prompt that logs an analytics event for every choice. Like and dislike both block future
 * prompts through RateUsTimer, close the window and then open the shared confirmation popup: after
 * like, yes opens the store URL; after dislike, yes starts the feedback form. Later only closes,
 * so the timer may show the prompt again.
 */
using UnityEngine;
using Connection;
using CymeVik;

public class RateUsPoup : ModalWindow<RateUsPoup.RateUsPoupContext>
{
    /// <summary>
    /// Carries no data; it exists only to satisfy ModalWindow's type parameter.
    /// </summary>
    public class RateUsPoupContext
    {

    }

    public override void Show(RateUsPoupContext context)
    {
        ConnectionManager.Instance.LogEvent("Menu", "RateUsShow", string.Empty, 0);

        base.Show(context);
    }

    public void LikeButtonClick()
    {
        ConnectionManager.Instance.LogEvent("Menu", "RateUsLike", string.Empty, 0);

        // The block is set before the confirmation appears, so the prompt stays blocked whichever
        // answer follows.
        RateUsTimer.BlockRateUsPopup();

        Close();

        PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
            "UI_RATE_US_POPUP_OPEN_STORE_CONFIRMATION_HEADER".LocalizedString(),
            "UI_RATE_US_POPUP_OPEN_STORE_CONFIRMATION_TEXT".LocalizedString(),
            "UI_RATE_US_POPUP_OPEN_STORE_CONFIRMATION_YES_BUTTON".LocalizedString(),
            "UI_RATE_US_POPUP_OPEN_STORE_CONFIRMATION_NO_BUTTON".LocalizedString(),
            (confirmed) =>
                {
                    if (confirmed)
                    {
                        ConnectionManager.Instance.LogEvent("Menu", "RateUsGoStoreYes", string.Empty, 0);

                        Application.OpenURL(StatsDB.RateusURL);
                    }
                    else
                    {
                        ConnectionManager.Instance.LogEvent("Menu", "RateUsGoStoreNo", string.Empty, 0);
                    }
                }));
    }

    public void DontLikeButtonClick()
    {
        ConnectionManager.Instance.LogEvent("Menu", "RateUsDislike", string.Empty, 0);

        RateUsTimer.BlockRateUsPopup();

        Close();

        PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
            "UI_RATE_US_POPUP_FEEDBACK_CONFIRMATION_HEADER".LocalizedString(),
            "UI_RATE_US_POPUP_FEEDBACK_CONFIRMATION_TEXT".LocalizedString(),
            "UI_RATE_US_POPUP_FEEDBACK_CONFIRMATION_YES_BUTTON".LocalizedString(),
            "UI_RATE_US_POPUP_FEEDBACK_CONFIRMATION_NO_BUTTON".LocalizedString(),
            InvokeFeedbackForm));
    }

    /// <summary>
    /// Only the no answer is logged here; yes hands the work to SettingsPopup.SendFeedback.
    /// </summary>
    private void InvokeFeedbackForm(bool result)
    {
        if (result)
        {
            SettingsPopup.SendFeedback();
        }
        else
        {
            ConnectionManager.Instance.LogEvent("Menu", "RateUsSendFeedbackNo", string.Empty, 0);
        }
    }

    /// <summary>
    /// Does not block the prompt, so RateUsTimer can show it again after the next delay.
    /// </summary>
    public void LaterButtonClick()
    {
        ConnectionManager.Instance.LogEvent("Menu", "RateUsLater", string.Empty, 0);

        Close();
    }
}
