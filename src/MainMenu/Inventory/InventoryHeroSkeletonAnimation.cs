/*
 * Shows a hero avatar by cloning the Viking or Archer skeleton prefab under this object. It keeps
 * the clone's look in step with the hero provider and plays a random animation every few seconds.
 * SetHeroModel builds the clone, RefreshHeroModel applies the hero again only when the provider's
 * Hash changes, and Update drives both the refresh and the animation timer.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    public class InventoryHeroSkeletonAnimation : MonoBehaviourExt
    {
        private const float DurationAnimtion = 5f; // sec

        protected IHeroStatsProvider HeroProvider;

        private float animationTimer;

        private HeroSkeletonAnimation currentSkeleton;

        public MeshRenderer Mesh;

        public HeroSkeletonAnimation Viking;

        public HeroSkeletonAnimation Archer;

        /// <summary>
        /// Holds the last Hash applied to the skeleton. A value of -1 makes the next refresh apply
        /// the hero, unless the provider's Hash is itself -1.
        /// </summary>
        private int cachedPlayerVersion;

        protected void Awake()
        {
            CheckProperty(Viking, "Viking");
            CheckProperty(Archer, "Archer");
        }

        protected void Update()
        {
            if (currentSkeleton == null)
                return;

            // The model is refreshed only after the skeleton reports that it is initialized; the
            // cached version keeps this check cheap every frame.
            if (currentSkeleton.Initialized)
            {
                RefreshHeroModel();
            }
            // Once more than DurationAnimtion seconds have built up, a new animation is picked and
            // the timer restarts at zero.
            if (animationTimer > DurationAnimtion)
            {
                animationTimer = 0;
                SetAnimation();
            }
            else
            {
                animationTimer += Time.deltaTime;
            }
        }

        public void SetHeroModel(IHeroStatsProvider heroProvider)
        {
            SetHeroModel(heroProvider, false, -1);
        }

        /// <summary>
        /// Destroys any previous clone first. Only Viking and Archer are handled; any other hero id
        /// logs an error and leaves no clone. The sorting order is applied to the clone's
        /// MeshRenderer when it has one, and Mesh is replaced by that renderer.
        /// </summary>
        public void SetHeroModel(IHeroStatsProvider heroProvider, bool modifySortLayer, int sortingOreder)
        {
            HeroProvider = heroProvider;
            cachedPlayerVersion = -1;
            ClearHeroModel();
            if (heroProvider != null)
            {
                HeroSkeletonAnimation skeletnStandart;
                switch (heroProvider.Hero.HeroId)
                {
                    case PlayerInfo.HeroId.Viking:
                        skeletnStandart = Viking;
                        break;
                    case PlayerInfo.HeroId.Archer:
                        skeletnStandart = Archer;
                        break;
                    default:
                        Error("Not suitable heroId");
                        return;
                }

                currentSkeleton = Instantiate(skeletnStandart);
                currentSkeleton.transform.parent = transform;
                currentSkeleton.transform.rotation = Quaternion.identity;
                currentSkeleton.transform.localScale = Vector3.one;
                currentSkeleton.transform.localPosition = Vector3.zero;

                Mesh = currentSkeleton.gameObject.GetComponent<MeshRenderer>();

                currentSkeleton.Skeleton.Reset();

                if (Mesh != null)
                {
                    Mesh.sortingOrder = sortingOreder;
                }
            }

            RefreshHeroModel();
        }

        public void ClearHeroModel()
        {
            if (currentSkeleton != null)
            {
                Destroy(currentSkeleton.gameObject);
                currentSkeleton = null;
            }
        }

        public void RefreshHeroModel()
        {
            if (currentSkeleton == null)
                return;

            if (HeroProvider.Hero != null)
            {
                if (cachedPlayerVersion != HeroProvider.Hash)
                {
                    cachedPlayerVersion = HeroProvider.Hash;
                    currentSkeleton.RefreshHeroModel(HeroProvider.Hero);
                }
            }
            else
            {
                currentSkeleton = null;
            }
        }

        private void SetIdleAnimation()
        {
        }

        private void SetAnimation()
        {
            if (currentSkeleton == null)
                return;

            // The random value splits the choice: below 0.3 stops walking, from 0.3 up to 0.7
            // attacks, and the rest starts walking, roughly 30/40/30.
            float rand = UnityEngine.Random.Range(0f, 1f);
            if (rand < 0.3f)
                currentSkeleton.Walking = false;
            else if (rand < 0.7f)
                currentSkeleton.Attack();
            else
                currentSkeleton.Walking = true;
        }
    }
}
