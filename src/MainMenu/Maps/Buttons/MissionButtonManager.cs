using System;
using UnityEngine;

namespace MainMenu.Maps.Buttons
{
    /// <summary>
    /// Routes the choice of a mission on the map: the camera moves to it and the tier map panel
    /// opens its popup. While ManualStartMission is set (a tutorial drives the start) only
    /// MissionChoosedClick is raised.
    /// </summary>
    public class MissionButtonManager : MonoBehaviourExt
    {
        private static MissionButtonManager instance;

        public static MissionButtonManager Instance
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogError("MissionButtonManager: access to instance before initialize");
                }
                return instance;
            }
        }

        public bool ManualStartMission { get; set; }

        /// <summary>
        /// Raised on every chosen mission, after the popup (if any) is opened.
        /// </summary>
        public event Action MissionChoosedClick;

        protected void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            base.OnDestroy();
        }

        public void MissionChoosed(MissionMapObject missionObject)
        {
            if (missionObject == null)
            {
                return;
            }

            if (!ManualStartMission)
            {
                MainMenuMapLoader.Instance.MapCamera.Show(missionObject.Position, 0.5f);
                NavigationPanel.Instance.PanelTierMap.onMissionSelected(missionObject.GetComponent<MissionBase>());
            }

            var handler = MissionChoosedClick;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
