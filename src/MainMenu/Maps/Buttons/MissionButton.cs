/*
 * Shows a mission marker on the main-menu map in one of three views (available and not completed,
 * completed, or unavailable), plus a countdown label while TimeToRepeat is non-zero. Init supplies
 * the mission logic container and the selection callback. The separate click handler forwards
 * clicks to OnClick, which calls that callback only for an available mission. Start reads the
 * container, so Init must run before it; Start also updates the fog of war once, while FixedUpdate
 * refreshes the views and the timer without touching the fog.
 */
using UnityEngine;

namespace MainMenu.Maps.Buttons
{
    public class MissionButton : MonoBehaviourExt
    {
        public GameObject ActiveView;
        public GameObject ComplishedView;
        public GameObject InactiveView;
        public TMPro.TextMeshPro TimeToRepeatLabel;
        public MissionButtonClickHandler ClickAdapter;

        /// <summary>
        /// Set by Init and called by OnClick without a null check.
        /// </summary>
        protected System.Action<IMissionLogicContainer> MissionChoosedCallback;

        public string MissionId
        {
            get { return LogicContainer.Source.MissionId; }
        }

        /// <summary>
        /// Null until Init runs; FixedUpdate skips refreshing until then.
        /// </summary>
        public IMissionLogicContainer LogicContainer { get; private set; }

        protected void Awake()
        {
            // CheckProperty receives each reference together with its field name.
            CheckProperty(ActiveView, "ActiveView");
            CheckProperty(InactiveView, "InactiveView");
            CheckProperty(TimeToRepeatLabel, "TimeToRepeatLabel");
            CheckProperty(ClickAdapter, "ClickAdapter");
        }

        protected void Start()
        {
            // The timer label starts hidden; RefreshRepeatTimer shows it when needed.
            TimeToRepeatLabel.gameObject.SetActive(false);
            ClickAdapter.Init(this);
            // Only this first refresh passes true, so the fog is updated once, from Start.
            RefreshView(true);
        }

        protected void FixedUpdate()
        {
            if (LogicContainer != null)
            {
                RefreshRepeatTimer();
                RefreshView(false);
            }
        }

        public void OnClick()
        {
            if (!LogicContainer.Avaible)
                return;

            if (AudioManager.Instance)
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemSelect);
            MissionChoosedCallback(LogicContainer);
        }

        private void RefreshView(bool refreshWarFog)
        {
            bool avaible = LogicContainer.Avaible;
            bool complished = LogicContainer.Completed;
            ActiveView.gameObject.SetActive(avaible && !complished);
            ComplishedView.gameObject.SetActive(avaible && complished);
            InactiveView.gameObject.SetActive(!avaible);

            // The fog update needs a current tier that has a fog component; the mission's
            // availability is passed as its cleared flag.
            if (refreshWarFog && MainMenuMapLoader.Instance.CurrentTier && MainMenuMapLoader.Instance.CurrentTier.WarFog)
                MainMenuMapLoader.Instance.CurrentTier.WarFog.SetCleared(LogicContainer.MissionId, avaible);
        }

        public void Init(IMissionLogicContainer container, System.Action<IMissionLogicContainer> missionChoosedCallback)
        {
            LogicContainer = container;
            MissionChoosedCallback = missionChoosedCallback;
        }

        public void Visibility(bool visibility)
        {
            gameObject.SetActive(visibility);
        }

        private void RefreshRepeatTimer()
        {
            int time = LogicContainer.TimeToRepeat;
            // Zero hides the label; any other value is shown, formatted by Utility.TimeToString.
            if (time == 0)
            {
                TimeToRepeatLabel.gameObject.SetActive(false);
            }
            else
            {
                TimeToRepeatLabel.gameObject.SetActive(true);
                TimeToRepeatLabel.text = Utility.TimeToString(time, false);
            }
        }

    }
}
