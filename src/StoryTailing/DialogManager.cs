/*
 * Spawns Dialog popups under its own transform and hands out avatar prefabs, exposed through the
 * static Instance set by the latest Awake. Roles are loaded from resources on first request and
 * cached by name, and GetAvatar falls back to a default role for a name with no resources. IsShow
 * lets callers poll until the spawned dialog destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StoryTailing
{
    public class DialogManager : MonoBehaviourExt
    {
        public const string ResourceParhToAvatars = "DialogAvatars/";
        private readonly Dictionary<string, Role> roles = new Dictionary<string, Role>();

        private static DialogManager instance;
        private Role defaultRole;
        public Dialog DialogPreafab;
        private Dialog currentDialog;

        // Properties

        public static DialogManager Instance
        {
            get
            {
                if (instance == null)
                    Debug.LogError("DialogManager: access to instance before initialize");
                return instance;
            }
        }

        public bool IsShow
        {
            get
            {
                // Comparing a UnityEngine.Object to false is true once it is destroyed. So after
                // Dialog.Hide this reports false and drops the reference.
                if (currentDialog == false) { currentDialog = null; return false; }
                return true;
            }
        }

        // Unity callbacks

        protected void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            if (instance == this)
                instance = null;
    
            base.OnDestroy();
        }
 
        // Public methods
        public bool ShowDialog(DialogContext context)
        {
            // The default role is created lazily here, so it exists by the time this dialog's
            // messages ask for avatars.
            if (defaultRole == null)
                defaultRole = new DefaultRole();
            currentDialog = InstantiatePopup(DialogPreafab);
            currentDialog.Show(context);
            return true;
        }

        public GameObject GetAvatar(string name, string emotion)
        {
            Role role;
            if (roles.TryGetValue(name, out role))
            {
                return role.GetEmotionPrefab(emotion);
            }
            else if (!RegisterRole(name))
            {
                // For a role that cannot be registered, the default role is asked with the role
                // name in place of the emotion.
                return defaultRole.GetEmotionPrefab(name);
            }
            return roles[name].GetEmotionPrefab(emotion);
        }

        public bool RegisterRole(string name)
        {
            // Registering twice only warns and still returns true, so true means the role is
            // available.
            if (roles.ContainsKey(name))
            {
                Debug.LogWarning("DialogManager.RegisterRole: role already registred");
                return true;
            }

            Role role = Role.GetInstance(name);

            if (role == null)
            {
                Debug.LogWarning("DialogManager.RegisterRole: role not found in resources");
                return false;
            }

            roles.Add(name, role);
            return true;
        }

        // Private methods
        private Dialog InstantiatePopup(Dialog prefab)
        {
            Dialog dialog = Instantiate(prefab) as Dialog;
            dialog.transform.parent = this.transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localRotation = Quaternion.identity;
            dialog.transform.localScale = Vector3.one;
            return dialog;
        }
    }
}
