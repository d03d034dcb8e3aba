using UnityEngine;

namespace MainMenu.Maps.Buttons
{
    /// <summary>
    /// A mission's place on the tier map. It binds the mission's button to the mission logic on the
    /// same object, so a click goes to MissionButtonManager.
    /// </summary>
    public class MissionMapObject : MonoBehaviourExt
    {
        public MissionButton Button;

        public IMissionLogicContainer Source
        {
            get { return GetComponent<MissionBase>(); }
        }

        /// <summary>
        /// World position the map camera centres on.
        /// </summary>
        public Vector3 Position
        {
            get { return transform.position; }
        }

        /// <summary>
        /// The button is bound here, before its Start reads the mission.
        /// </summary>
        protected void Awake()
        {
            if (Button != null)
            {
                Button.Init(Source, container => MissionButtonManager.Instance.MissionChoosed(this));
            }
        }
    }
}
