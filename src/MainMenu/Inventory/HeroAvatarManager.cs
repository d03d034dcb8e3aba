/*
 * Scene-wide access point to the inventory and trainer hero avatars. Awake registers the newest
 * instance, and OnDestroy clears it only if it is still this one.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    public class HeroAvatarManager : MonoBehaviourExt
    {
        private static HeroAvatarManager instance;

        public static HeroAvatarManager Instance
        {
            // Reading this before any Awake has run logs an error and returns null.
            get
            {
                if (instance == null)
                {
                    Debug.LogError("Assess to instance before intialization");
                }

                return instance;
            }
        }

        public InventoryHeroSkeletonAnimation InventoryAvatar;

        public InventoryHeroSkeletonAnimation TrainerAvatar;

        protected void Awake()
        {
            instance = this;
            CheckProperty(InventoryAvatar, "InventoryAvatar");
            CheckProperty(TrainerAvatar, "TrainerAvatar");
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            base.OnDestroy();
        }
    }

}
