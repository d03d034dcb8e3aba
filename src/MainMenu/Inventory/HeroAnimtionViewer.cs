/*
 * At Start, puts the required skeleton animation on the same object into its walking state, once.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    [RequireComponent(typeof(BaseCharacterSkeletonAnimation))]
    public class HeroAnimtionViewer : MonoBehaviourExt
    {
        private BaseCharacterSkeletonAnimation skeletonAnimation;

        protected void Start()
        {
            skeletonAnimation = GetComponent<BaseCharacterSkeletonAnimation>();
            skeletonAnimation.Walking = true;
        }
    }
}
