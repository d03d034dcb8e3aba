/*
 * Story role whose constructor loads one avatar prefab from Resources and returns it for every
 * emotion. If loading fails an error is logged and every emotion returns null.
 */
using UnityEngine;

namespace StoryTailing
{
    public class DefaultRole : Role
    {
        private GameObject defaultAvatar;
        public DefaultRole()
        {
            LoadDefaultAvatar();
        }

        public override GameObject GetEmotionPrefab(string emotion)
        {
            return defaultAvatar;
        }

        private void LoadDefaultAvatar()
        {
            // Path is the dialog manager's avatar folder prefix followed by "DefaultAvatar".
            string path = string.Format("{0}{1}", DialogManager.ResourceParhToAvatars, "DefaultAvatar");
            defaultAvatar = Resources.Load<GameObject>(path);
            if (defaultAvatar == null)
            {
                Debug.LogError(string.Format("Failed to load defalt avatar from resources "));
            }
        }
    }
}
