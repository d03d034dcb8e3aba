/*
 * Holds shared settings for item views: a fallback view, one color per rarity, and a cache of
 * inventory prefabs loaded by item id. Instance is whichever object last ran Awake; if none is
 * registered, it is the component on the prefab loaded from Resources. Callers get views through
 * GetView and rarity colors through GetSlotColorForItem, and ColorToBBCString turns a color into
 * hex text for NGUI markup.
 */
using CymeVik;
using UnityEngine;
using System.Collections.Generic;
using Color=UnityEngine.Color;

namespace MainMenu.Inventory
{
    public class ItemsViewSettings : MonoBehaviourExt
    {
        static ItemsViewSettings instance;
        public GameObject UnknownView;

        public Color CommonColor;
        public Color GoodColor;
        public Color MagicColor;
        public Color RareColor;
        public Color EpicColor;
        public Color UniqueColor;

        public static ItemsViewSettings Instance
        {
            get
            {
                if (!instance)
                {
                    // The component is read from the loaded prefab asset without instantiating it,
                    // so its Awake does not run.
                    GameObject prefab = Resources.Load<GameObject>("Prefabs/ItemViewsSetting");
                    instance = prefab.GetComponent<ItemsViewSettings>();
                    if (!instance)
                    {
                        Debug.LogError("ItemsViewSettings access to instance before initialization!");
                    }
                }

                return instance;
            }
        }
        void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            instance = null;
            base.OnDestroy();
        }

        public GameObject GetView(string itemId)
        {
            GameObject go = GetPrefab(itemId);
            // Items without their own prefab get the shared UnknownView.
            if (go == null)
                return UnknownView;

            return go;
        }

        /// <summary>
        /// Caches only prefabs that were found; a missing id is not stored, so each later lookup
        /// loads and warns again.
        /// </summary>
        private readonly Dictionary<string, GameObject> hashPrefabs = new Dictionary<string, GameObject>();

        private GameObject GetPrefab(string itemId)
        {
            GameObject prefab;
            if (hashPrefabs.TryGetValue(itemId, out prefab))
                return prefab;

            // Prefabs are looked up by item id under Equipment/InventoryPrefabs in a Resources
            // folder.
            prefab = (GameObject)Resources.Load(string.Format("Equipment/InventoryPrefabs/{0}", itemId));
            if (prefab == null)
            {
                Warning(string.Format("Not found inventory prefab for item: {0}", itemId));
                return null;
            }

            hashPrefabs.Add(itemId, prefab);
            return prefab;
        }

        public static string ColorToBBCString(Color32 color)
        {
            // Writes two uppercase hex digits per channel in RGBA order, e.g. (255, 128, 0, 255)
            // becomes "FF8000FF".
            return string.Format("{0}{1}{2}{3}",
                                 color.r.ToString("X2"),
                                 color.g.ToString("X2"),
                                 color.b.ToString("X2"),
                                 color.a.ToString("X2"));
        }

        public Color GetSlotColorForItem(ItemsDB.Rarity itemRarity)
        {
           switch (itemRarity)
           {
               case ItemsDB.Rarity.Common:
                   return CommonColor;
               case ItemsDB.Rarity.Good:
                   return GoodColor;
               case ItemsDB.Rarity.Magic:
                   return MagicColor;
               case ItemsDB.Rarity.Rare:
                   return RareColor;
               case ItemsDB.Rarity.Epic:
                   return EpicColor;
               case ItemsDB.Rarity.Unique:
                   return UniqueColor;
               default:
                   // Any rarity not listed above is shown in white.
                   return Color.white;
           }
        }
    }
}
