/*
 * Forwards clicks to the MissionButton that registered itself through Init; clicks before
 * registration are ignored.
 */
using UnityEngine;

namespace MainMenu.Maps.Buttons
{
    public class MissionButtonClickHandler : MonoBehaviourExt
    {
        MissionButton button;

        public void Init(MissionButton missionButton)
        {
            button = missionButton;
        }

        public void OnClick()
        {
            if (button != null)
                button.OnClick();
        }
    }
}
