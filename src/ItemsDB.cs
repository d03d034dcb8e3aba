/*
 * Loads item, upgrade, disassembly, merge, shop, discount and boost tables from CSV data into one
 * lazily created singleton, and answers lookups from them through static methods. Reload runs a
 * fixed chain of loaders and stops at the first one that returns false. Later loaders depend on
 * tables built by earlier ones: equipment specials attach to loaded equipment, reward items,
 * chests and shop rewards must name ids already in the shared item table, and discounts must name
 * loaded shop items. Every item kind is also stored in AllItemsDB, so equipment, resources, reward
 * items, potions and chests share one id space. Malformed rows are mostly logged and skipped,
 * while a missing file or required header fails the load.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All parsed tables live in instance fields behind a private constructor, so the only ways in are
/// Instance and the static helpers that go through it.
/// </summary>
public class ItemsDB
{
    /// <summary>
    /// One row of the specials table: an effect that equipment can carry, with its stat bonus
    /// ranges and the dust it gives when taken apart. Equipment refers to it by SpecialId through
    /// the chance table that loadEquipmentSpecials fills.
    /// </summary>
    public class EquipmentSpecialData
    {
        /// <summary>
        /// One four-cell group from a specials row. ParameterName and Funtion keep the raw cell
        /// text and are not checked against any enum here. MinValue and MaxValue are read with 0
        /// passed as the fallback.
        /// </summary>
        public class StatBonus
        {
            public string ParameterName;
            public string Funtion;
            public float MinValue;
            public float MaxValue;
        }

        /// <summary>
        /// loadSpecials skips any row whose SpecialType text names none of these members, using -1
        /// as its out-of-range marker.
        /// </summary>
        public enum SpecialTypes
        {
            Stats,
            Stun,
            Burning,
        }

        public string SpecialId;
        public SpecialTypes SpecialType;
        /// <summary>
        /// Must be a defined Rarity name, otherwise loadSpecials skips the whole special.
        /// </summary>
        public Rarity DisassembleDustRarity;
        public int DisassembleDustAmount;
        public int RarityPoints;
        /// <summary>
        /// Stored as read, with -1 passed as the fallback, and never checked afterwards, so it can
        /// hold a value outside the enum.
        /// </summary>
        public SpecialAffixType AffixType;
        public List<StatBonus> Bonuses;

        /// <summary>
        /// Both limits are read through the integer converter, so they hold whole numbers even
        /// though the fields are floats.
        /// </summary>
        public float CpAbsMin;
        public float CpAbsMax;
    }

    /// <summary>
    /// Cost and outcome of one upgrade step. A row's position in the upgrade list, not its Level
    /// cell, decides the level it serves.
    /// </summary>
    public class UpgradeSettings
    {
        public float StatsBonus;
        public int Crystals;
        public float Chance;

        /// <summary>
        /// Holds only rarities whose GoldX cell parsed to a positive number, so a missing key means
        /// that cell was blank, zero or negative.
        /// </summary>
        public Dictionary<Rarity, int> Gold;
        public Rarity ResourceRarity;
        public int ResourceCount;
        public int InheritGoldCost;
        public int InheritCrystalsCost;
    }

    /// <summary>
    /// One entry is built per upgrade-file row, alongside UpgradeSettings, so both lists always
    /// have the same length and share row indexes.
    /// </summary>
    public class ItemTierSettings
    {
        public float InheritCostMultiplier;
    }

    /// <summary>
    /// One row of the boosts file, stored in BoostsDB under its scroll type.
    /// </summary>
    public class BoostInfo
    {
        public float Value;
        public int GoldCost;
        public int CrystalsCost;
    }

    /// <summary>
    /// A single settings object built from the disassembly file. RewardsChances keys are exactly
    /// these strings, spaces and case included, because the loader accepts a Type cell only when it
    /// equals one of them.
    /// </summary>
    public class DisassembleSettings
    {
        public const string RewardTypeResources    = "res";
        public const string RewardTypeResources1   = "res +1";
        public const string RewardTypeResourcesX3  = "res x3";
        public const string RewardTypeGold         = "gold";
        public const string RewardTypeGoldX3       = "gold x3";
        public const string RewardTypeOrbs         = "orbs";
        public const string RewardTypeOrbs1        = "orbs +1";
        public const string RewardTypeOrbsX3       = "orbs x3";
        public const string RewardTypeCrystals     = "crystals";

        /// <summary>
        /// A struct, so reading it out of RewardsChances yields a copy; changing its fields does
        /// not change the stored entry.
        /// </summary>
        public struct RewardInfo
        {
            public float Chance;
            public float ValueMin;
            public float ValueMax;
        }

        /// <summary>
        /// The loader keeps at most one entry per type, and only entries with Chance &gt; 0 and 0
        /// &lt; ValueMin &lt;= ValueMax.
        /// </summary>
        public Dictionary<string, RewardInfo> RewardsChances;
        /// <summary>
        /// One value per row with a non-negative ResourcesLevel, in file order. The index is the
        /// position among those rows, and a non-positive value is still appended after its warning.
        /// </summary>
        public List<float> ResourcesCount;
        /// <summary>
        /// These three ids and ExtraSuckCrystalsCost come from the first data row only.
        /// </summary>
        public string GoldRewardItemId;
        public string Gold3RewardItemId;
        public string CrystalsRewardItemId;
        public int ExtraSuckCrystalsCost;
    }

    public class RewardItemInfo
    {
        public string ItemId;
        public int Count;
        public Rarity Rarity;
    }

    /// <summary>
    /// One purchasable shop entry from the shop file, filtered by category and hero in
    /// GetShopItems.
    /// </summary>
    public class ShopItemInfo
    {
        public string ShopItemId;
        public ShopCategory Category;
        public int ShopIndex;
        public string Icon;
        /// <summary>
        /// A bit set of heroes; GetShopItems shows the entry when it shares any bit with the
        /// current hero.
        /// </summary>
        public PlayerInfo.HeroId SuitableHeroes;
        public string ProductAndroid;
        public string ProductAmazon;
        public string ProductIOS;
        public int GoldCost;
        public int CrystalsCost;
        public int MinLevel;
        /// <summary>
        /// True when the Hot cell contains any text at all, whatever that text is.
        /// </summary>
        public bool IsHot;
        public string CheckInventoryItemId;
        /// <summary>
        /// Every entry's ItemId was found in AllItemsDB when the shop was loaded. Count was read
        /// with 0 passed as the fallback.
        /// </summary>
        public List<RewardItemInfo> Rewards;

        /// <summary>
        /// Decided by the Android product cell alone; an entry with only Amazon or iOS ids set
        /// still counts as local.
        /// </summary>
        public bool IsLocalShop()
        {
            return string.IsNullOrEmpty(ProductAndroid);
        }

        /// <summary>
        /// Returns the Android product id on every platform, and null or empty for a local entry.
        /// </summary>
        public string GetSku()
        {
            return ProductAndroid;
        }
    }

    /// <summary>
    /// A weighted discount that always points at a ShopItemsDB key, since the loader skips rows
    /// naming unknown shop items.
    /// </summary>
    public class ShopDiscountInfo
    {
        public string DiscountId;
        /// <summary>
        /// Read with 0 passed as the fallback and not validated, so zero or negative weights are
        /// kept.
        /// </summary>
        public int Weight;
        public string ShopItemId;
        public string ProductAndroid;
        public string ProductAmazon;
        public string ProductIOS;
        public string ShopIcon;

        /// <summary>
        /// Same rule as ShopItemInfo: only the Android product cell decides.
        /// </summary>
        public bool IsLocalShop()
        {
            return string.IsNullOrEmpty(ProductAndroid);
        }

        public string GetSku()
        {
            return ProductAndroid;
        }
    }

    /// <summary>
    /// Epic lies one step below Unique in Rarity order.
    /// </summary>
    public const Rarity MaxResourceRarity = Rarity.Epic;

    /// <summary>
    /// Resource paths without extension, handed to CsvReader. Each loader names its path in its
    /// error and warning logs.
    /// </summary>
    private const string csvItemsDBFile               = "Equipment/ItemsDB";
    private const string csvUpgradeSettingsFile       = "Equipment/UpgradeSettings";
    private const string csvDisassembleSettingsFile   = "Equipment/DisassembleSettings";
    private const string csvEquipmentsFile            = "Equipment/Equipments";
    private const string csvSpecialsFile              = "Equipment/Specials";
    private const string csvEquipmentSpecialsFile     = "Equipment/EquipmentSpecials";
    private const string csvResourcesFile             = "Equipment/Resources";
    private const string csvRewardItemsFile           = "Equipment/RewardItems";
    private const string csvPotionsItemsFile          = "Equipment/Potions";
    private const string csvChestsItemsFile           = "Equipment/Chests";
    private const string csvShopItemsFile             = "Shop/ShopItems";
    private const string csvShopDiscountsFile         = "Shop/Discounts";
    private const string csvBoostsFile                = "Equipment/Boosts";
    private const string csvMergeSettingsFile         = "Equipment/MergeSettings";

    /// <summary>
    /// Built-in reward ids recognised by IsRewardItemId. loadRewardItems accepts them as a
    /// RewardItemId even when no item row defines them, so the data must use these exact spellings.
    /// </summary>
    public const string GoldRewardItemId              = "gold";
    public const string CrystalsRewardItemId          = "cristall";
    public const string ExperienceRewardItemId        = "experience";
    public const string SurvivalTokenItemId           = "surv_token";
    public const string EnergyRewardItemId            = "energy_token";
    public const string EnergyRewardFullItemId        = "energy_token_full";
    public const string InventorySlotRewardItemId     = "inventory_slot";
    public const string BuySurvivalTokenShopItemId    = "shop_survivalticket_small_pack";

    /// <summary>
    /// Created on first access to Instance and never replaced; Reload refills the same object.
    /// </summary>
    private static ItemsDB instance = null;
    /// <summary>
    /// Keyed by rarity and filled from the ItemsDB file; rarities missing there fall back to 1 in
    /// the getters.
    /// </summary>
    private Dictionary<Rarity, float> rarityStatsBonuses;
    private Dictionary<Rarity, float> raritySellGoldCoefs;
    private List<UpgradeSettings> upgradeSettings;
    private List<ItemTierSettings> itemTiersSettings;
    private DisassembleSettings disassembleSettings;
    /// <summary>
    /// Filled before equipment specials are linked, so loadEquipmentSpecials can check each
    /// SpecialId against it.
    /// </summary>
    private Dictionary<string, EquipmentSpecialData> SpecialsDB;
    private Dictionary<string, EquipmentItemData> EquipsDB;
    private Dictionary<string, ResourceItemData> ResourcesDB;
    private Dictionary<string, RewardItemData> RewardItemsDB;
    private Dictionary<string, PotionItemData> PotionsDB;
    private Dictionary<string, ChestItemData> ChestsDB;
    /// <summary>
    /// Every item kind, keyed by id. The per-kind tables hold the same objects, and duplicate
    /// checks run against this table so ids stay unique across kinds.
    /// </summary>
    private Dictionary<string, InventoryItemData> AllItemsDB;
    private Dictionary<string, ShopItemInfo> ShopItemsDB;
    private Dictionary<string, ShopDiscountInfo> ShopDiscountsDB;
    /// <summary>
    /// Filled by loadBoosts with at most one entry per scroll type; the sentinel type is never
    /// stored.
    /// </summary>
    private Dictionary<HeroStats.ScrollType, BoostInfo> BoostsDB;
    private Dictionary<Rarity, MergeResourcesSettings> MergeSettings;

    /// <summary>
    /// The bool from Reload is discarded here, so the instance exists even after a failed load,
    /// with the tables of every loader after the failing one left unset.
    /// </summary>
    private ItemsDB()
    {
        Reload();
    }

    /// <summary>
    /// The first access runs the whole CSV load synchronously inside this getter; there is no
    /// locking.
    /// </summary>
    public static ItemsDB Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ItemsDB();
            }
            return instance;
        }
    }

    /// <summary>
    /// Returns null for an id that no loader stored.
    /// </summary>
    public static InventoryItemData GetItemData(string itemId)
    {
        return Instance.getItemByID(itemId);
    }

    /// <summary>
    /// Linear scan that returns the first resource with the rarity, or null. With several resources
    /// of one rarity, which one comes back depends on dictionary enumeration order.
    /// </summary>
    public static ResourceItemData GetResourceItemData(Rarity rarity)
    {
        foreach (var resource in Instance.ResourcesDB)
        {
            if (resource.Value.Rarity == rarity)
            {
                return resource.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Index is the zero-based upgrade row. With five data rows, levels 0 to 4 return settings,
    /// while 5 or -1 return null.
    /// </summary>
    public static UpgradeSettings GetUpgradeSettings(int level)
    {
        return (level >= 0 && level < Instance.upgradeSettings.Count) ? Instance.upgradeSettings[level] : null;
    }

    /// <summary>
    /// Tier settings share row indexes with upgrade settings, so valid tiers run from 0 to the
    /// number of upgrade rows minus one.
    /// </summary>
    public static ItemTierSettings GetItemTierSettings(int tier)
    {
        return (tier >= 0 && tier < Instance.itemTiersSettings.Count) ? Instance.itemTiersSettings[tier] : null;
    }

    public static DisassembleSettings GetDisassembleSettings()
    {
        return Instance.disassembleSettings;
    }

    /// <summary>
    /// Returns null for a rarity with no row in the merge file.
    /// </summary>
    public static MergeResourcesSettings GetMergeResourcesSettings(Rarity rarity)
    {
        return (Instance.MergeSettings.ContainsKey(rarity)) ? Instance.MergeSettings[rarity] : null;
    }

    /// <summary>
    /// A rarity absent from the ItemsDB file gets a neutral multiplier of 1.
    /// </summary>
    public static float GetRarityStatsBonus(Rarity rarity)
    {
        return Instance.rarityStatsBonuses.ContainsKey(rarity) ? Instance.rarityStatsBonuses[rarity] : 1f;
    }

    /// <summary>
    /// Same fallback of 1 as the stats bonus.
    /// </summary>
    public static float GetRaritySellGoldCoef(Rarity rarity)
    {
        return Instance.raritySellGoldCoefs.ContainsKey(rarity) ? Instance.raritySellGoldCoefs[rarity] : 1f;
    }

    /// <summary>
    /// Returns a new list, so callers may sort or trim it without touching the table; the entries
    /// themselves are shared.
    /// </summary>
    public static List<ShopItemInfo> GetAllShopItems()
    {
        return new List<ShopItemInfo>(Instance.ShopItemsDB.Values);
    }

    /// <summary>
    /// Builds the category page for one hero: filter on category and hero bits, then order by
    /// ShopIndex.
    /// </summary>
    public static List<ShopItemInfo> GetShopItems(ShopCategory category, PlayerInfo.HeroId currentHeroId)
    {
        var instance = Instance;
        var packs = new List<ItemsDB.ShopItemInfo>(instance.ShopItemsDB.Count);
        foreach (var pair in instance.ShopItemsDB)
        {
            // Bit test on hero flags. For example, an entry suited to two heroes passes for either
            // one of them, while an entry with no bit in common with currentHeroId is left out.
            if (category == pair.Value.Category &&
                (pair.Value.SuitableHeroes & currentHeroId) != 0)
            {
                packs.Add(pair.Value);
            }
        }

        // List.Sort is not stable, so entries with equal ShopIndex, such as several left at the -1
        // fallback, may come out in any order.
        packs.Sort((t1, t2) => t1.ShopIndex.CompareTo(t2.ShopIndex));

        return packs;
    }

    /// <summary>
    /// Returns null for an unknown shop id.
    /// </summary>
    public static ShopItemInfo GetShopItem(string shopItemId)
    {
        var instance = Instance;
        return instance.ShopItemsDB.ContainsKey(shopItemId) ? instance.ShopItemsDB[shopItemId] : null;
    }

    /// <summary>
    /// Returns null for an unknown discount id.
    /// </summary>
    public static ShopDiscountInfo GetShopDiscountInfo(string discountId)
    {
        var instance = Instance;
        return instance.ShopDiscountsDB.ContainsKey(discountId) ? instance.ShopDiscountsDB[discountId] : null;
    }

    public static List<ShopDiscountInfo> GetAllShopDiscounts()
    {
        return new List<ShopDiscountInfo>(Instance.ShopDiscountsDB.Values);
    }

    /// <summary>
    /// Returns null for a scroll type the boosts file did not define.
    /// </summary>
    public static BoostInfo GetBoostInfo(HeroStats.ScrollType boostType)
    {
        return Instance.BoostsDB.ContainsKey(boostType) ? Instance.BoostsDB[boostType] : null;
    }

    /// <summary>
    /// An item id counts as a scroll when it equals the name of a ScrollType member exactly, case
    /// included. Every member is checked, including the one held in HeroStats.ScrollTypeNone if it
    /// is a member.
    /// </summary>
    public static bool IsScrollItemId(string itemId)
    {
        foreach (var scrollType in System.Enum.GetValues(typeof(HeroStats.ScrollType)))
        {
            if (scrollType.ToString() == itemId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True for the fixed reward ids above or any scroll name. loadRewardItems uses it to accept a
    /// RewardItemId that has no item row.
    /// </summary>
    public static bool IsRewardItemId(string itemId)
    {
        return itemId == GoldRewardItemId ||
               itemId == CrystalsRewardItemId ||
               itemId == ExperienceRewardItemId ||
               itemId == SurvivalTokenItemId ||
               itemId == EnergyRewardItemId ||
               itemId == EnergyRewardFullItemId ||
               itemId == InventorySlotRewardItemId ||
               IsScrollItemId(itemId);
    }


    /// <summary>
    /// Can be called again on Instance to refill every table. Each loader replaces its tables with
    /// fresh objects, and the chain stops at the first false, leaving later tables as they were
    /// before.
    /// </summary>
    public bool Reload()
    {
        // Must run first: it recreates AllItemsDB, which every item loader below adds to and
        // checks.
        if (!loadItemsDB())
            return false;
        if (!loadUpgradeSettings())
            return false;
        if (!loadDisassembleSettings())
            return false;
        if (!loadMergeSettings())
            return false;
        // Equipment must load before equipment specials, which look items up in EquipsDB.
        if (!loadEquipment())
            return false;
        // Specials must load before equipment specials, which check every SpecialId against
        // SpecialsDB.
        if (!loadSpecials())
            return false;
        if (!loadEquipmentSpecials())
            return false;
        if (!loadResources())
            return false;
        // Reward items may only point at items already in AllItemsDB, so equipment and resources
        // come before them, while potions and chests do not.
        if (!loadRewardItems())
            return false;
        if (!loadPotions())
            return false;
        // Chests load after potions and reward items so their drop lists can name any of those.
        if (!loadChests())
            return false;
        // Shop rewards resolve through AllItemsDB, so every item kind must be loaded before this
        // point.
        if (!loadShopItems())
            return false;
        // Discounts must follow shop items because each one must name a loaded shop item.
        if (!loadShopDiscounts())
            return false;
        if (!loadBoosts())
            return false;

        return true;
    }

    /// <summary>
    /// Reads per-rarity stat multipliers and sell coefficients; it also resets AllItemsDB for the
    /// whole load.
    /// </summary>
    private bool loadItemsDB()
    {
        // Reset before the file is read, so even a failed read leaves the shared item table empty.
        AllItemsDB = new Dictionary<string, InventoryItemData>();
        var data = CsvReader.LoadFromResources(csvItemsDBFile);
        if (data == null)
        {
            Debug.LogError("Failed to read from file '" + csvItemsDBFile +"'!");
            return false;
        }

        var csvHeader = CsvReader.ReadHeaders(data);
        if (csvHeader == null || 
            !checkHeader("Rarity", csvHeader, csvItemsDBFile) ||
            !checkHeader("RarityBonusMultiplier", csvHeader, csvItemsDBFile) || 
            !checkHeader("RaritySellGoldCoef", csvHeader, csvItemsDBFile))
        {
            Debug.LogError("Failed to load file '" + csvItemsDBFile + "'!");
            return false;
        }

        rarityStatsBonuses = new Dictionary<Rarity, float>();
        raritySellGoldCoefs = new Dictionary<Rarity, float>();
        // The grid is indexed as data[column, row], GetLength(1) is the row count, and row 0 holds
        // the headers.
        for (int row = 1, len = data.GetLength(1); row < len; ++row)
        {
            var rarityStr = data[csvHeader["Rarity"], row];
            if (string.IsNullOrEmpty(rarityStr))
                continue;
            // Enum.IsDefined with a string matches member names exactly, so "rare" or a numeric
            // string is rejected.
            if (!System.Enum.IsDefined(typeof(Rarity), rarityStr))
            {
                Debug.LogWarning("Unknown rarity '" + rarityStr + "' in file '" + csvItemsDBFile + "' (skipped)!");
                continue;
            }

            var rarity = (Rarity) System.Enum.Parse(typeof(Rarity), rarityStr);
            // Dictionary.Add throws on a second row with the same rarity, which aborts the load
            // with an exception.
            rarityStatsBonuses.Add(rarity, CsvReader.csvValueToFloat(data[csvHeader["RarityBonusMultiplier"], row], 1));
            raritySellGoldCoefs.Add(rarity, CsvReader.csvValueToFloat(data[csvHeader["RaritySellGoldCoef"], row], 1));
        }

        return true;
    }

    /// <summary>
    /// Builds two parallel lists from one file: per-level upgrade costs and per-tier inherit
    /// multipliers, one entry each per data row.
    /// </summary>
    private bool loadUpgradeSettings()
    {
        var data = CsvReader.LoadFromResources(csvUpgradeSettingsFile);
        if (data == null)
        {
            Debug.LogError("Failed to read from file '" + csvUpgradeSettingsFile +"'!");
            return false;
        }

        var csvHeader = CsvReader.ReadHeaders(data);
        if (csvHeader == null ||
            !checkHeader("Level", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("Cristalls", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("Chance", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("ResourceRarity", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("ResourceCount", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("StatsBonus", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("InheritGoldCost", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("InheritCrystalsCost", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("ItemTier", csvHeader, csvUpgradeSettingsFile) ||
            !checkHeader("InheritCostMultiplier", csvHeader, csvUpgradeSettingsFile))
        {
            Debug.LogError("Failed to load file '" + csvUpgradeSettingsFile + "'!");
            return false;
        }

        // Requires one GoldX column per Rarity member, for example GoldCommon through GoldUnique,
        // so adding a rarity means adding its column to this file.
        foreach (Rarity rarity in System.Enum.GetValues(typeof(Rarity)))
        {
            var header = "Gold" + rarity.ToString();
            if (!checkHeader(header, csvHeader, csvUpgradeSettingsFile))
            {
                Debug.LogError("Failed to load file '" + csvUpgradeSettingsFile + "'!");
                return false;
            }
        }

        var len = data.GetLength(1);
        // Capacity counts the header row too, one more than the number of entries stored.
        upgradeSettings = new List<UpgradeSettings>(len);
        itemTiersSettings = new List<ItemTierSettings>(len);
        for (int row = 1; row < len; ++row)
        {
            // A blank Level falls back to -1 and skips the check below without a warning.
            var level = CsvReader.csvValueToInt(data[csvHeader["Level"], row], -1);
            // Only a warning: with Level cells 0, 1, 3 the third row still lands at index 2, and
            // the log shows value=3, expected=2.
            if (level >= 0 && level != upgradeSettings.Count)
            {
                Debug.LogWarning("Wrong 'Level' value at line #" + row + " in file '" + csvUpgradeSettingsFile +
                    "' (value=" + level + ", expected=" + upgradeSettings.Count +") (ignorred)");
            }

            var settings = new UpgradeSettings
            {
                Crystals = CsvReader.csvValueToInt(data[csvHeader["Cristalls"], row], 0),
                Chance = CsvReader.csvValueToFloat(data[csvHeader["Chance"], row], 1),
                ResourceRarity = Utility.EnumFromString(data[csvHeader["ResourceRarity"], row], Rarity.Common),
                ResourceCount = CsvReader.csvValueToInt(data[csvHeader["ResourceCount"], row], 1),
                Gold = new Dictionary<Rarity, int>(),
                StatsBonus = CsvReader.csvValueToFloat(data[csvHeader["StatsBonus"], row], 1),
                InheritGoldCost = CsvReader.csvValueToInt(data[csvHeader["InheritGoldCost"], row], 0),
                InheritCrystalsCost = CsvReader.csvValueToInt(data[csvHeader["InheritCrystalsCost"], row], 0),
            };

            // Columns come from the names of the Rarity members, so the same GoldX header checked
            // above is read here.
            foreach (Rarity rarity in System.Enum.GetValues(typeof(Rarity)))
            {
                var header = "Gold" + rarity.ToString();
                var value = CsvReader.csvValueToInt(data[csvHeader[header], row], 0);
                if (value > 0)
                {
                    settings.Gold.Add(rarity, value);
                }
            }

            upgradeSettings.Add(settings);

            // Checked against itemTiersSettings the same way as Level: a mismatch is logged, but
            // the entry is still added at the next index.
            var itemTier = CsvReader.csvValueToInt(data[csvHeader["ItemTier"], row], -1);
            if (itemTier >= 0 && itemTier != itemTiersSettings.Count)
            {
                Debug.LogWarning("Wrong 'ItemTier' value at line #" + row + " in file '" + csvUpgradeSettingsFile +
                    "' (value=" + itemTier + ", expected=" + itemTiersSettings.Count +") (ignorred)");
            }

            var tierSettings = new ItemTierSettings
            {
                InheritCostMultiplier = CsvReader.csvValueToFloat(data[csvHeader["InheritCostMultiplier"], row], 1),
            };

            itemTiersSettings.Add(tierSettings);
        }

        return true;
    }

    /// <summary>
    /// Reads reward chances for each disassembly outcome type, the resource count per level, and a
    /// few single values from the first data row.
    /// </summary>
    private bool loadDisassembleSettings()
    {
        // These locals shadow the DisassembleSettings constants with the same strings; the Type
        // check below uses them, so a new type has to be added here as well.
        const string RewardTypeResources    = "res";
        const string RewardTypeResources1   = "res +1";
        const string RewardTypeResourcesX3  = "res x3";
        const string RewardTypeGold         = "gold";
        const string RewardTypeGoldX3       = "gold x3";
        const string RewardTypeOrbs         = "orbs";
        const string RewardTypeOrbs1        = "orbs +1";
        const string RewardTypeOrbsX3       = "orbs x3";
        const string RewardTypeCrystals     = "crystals";

        var data = CsvReader.LoadFromResources(csvDisassembleSettingsFile);
        // Only a null grid or one with no rows fails here; the header row alone passes.
        if (data == null || data.GetLength(1) < 1)
        {
            Debug.LogError("Failed to read from file '" + csvDisassembleSettingsFile +"'!");
            return false;
        }

        var csvHeader = CsvReader.ReadHeaders(data);
        if (csvHeader == null ||
            !checkHeader("Type", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("Chance", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("ValueMin", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("ValueMax", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("ResourcesLevel", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("ResourcesCount", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("GoldRewardItemId", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("Gold3RewardItemId", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("CrystalsRewardItemId", csvHeader, csvDisassembleSettingsFile) ||
            !checkHeader("ExtraSuckCrystalsCost", csvHeader, csvDisassembleSettingsFile))
        {
            Debug.LogError("Failed to load file '" + csvDisassembleSettingsFile + "'!");
            return false;
        }

        disassembleSettings = new DisassembleSettings { RewardsChances = new Dictionary<string, DisassembleSettings.RewardInfo>(),
                                                        ResourcesCount = new List<float>() };

        // Single-value settings sit on the first data row; later rows are not read for these
        // columns.
        disassembleSettings.GoldRewardItemId = data[csvHeader["GoldRewardItemId"], 1];
        disassembleSettings.Gold3RewardItemId = data[csvHeader["Gold3RewardItemId"], 1];
        disassembleSettings.CrystalsRewardItemId = data[csvHeader["CrystalsRewardItemId"], 1];
        disassembleSettings.ExtraSuckCrystalsCost = CsvReader.csvValueToInt(data[csvHeader["ExtraSuckCrystalsCost"], 1], 0);

        // Each row can carry two independent records: a reward-chance record when Type is set, and
        // a resource-count record when ResourcesLevel is set.
        for (int row = 1, len = data.GetLength(1); row < len; ++row)
        {
            var type = data[csvHeader["Type"], row];
            if (!string.IsNullOrEmpty(type))
            {
                if (type != RewardTypeResources &&
                    type != RewardTypeResources1 &&
                    type != RewardTypeResourcesX3 &&
                    type != RewardTypeGold &&
                    type != RewardTypeGoldX3 &&
                    type != RewardTypeOrbs &&
                    type != RewardTypeOrbs1 &&
                    type != RewardTypeOrbsX3 &&
                    type != RewardTypeCrystals)
                {
                    Debug.LogWarning("Wrong item 'Type' value (" + type + ") in file '" + csvDisassembleSettingsFile +
                        "' as row #" + row + "! (skipped)");
                    // This continue also skips the ResourcesLevel part of the same row, so a bad
                    // Type drops that row's resource count as well.
                    continue;
                }

                var chance = CsvReader.csvValueToFloat(data[csvHeader["Chance"], row], 0);
                // A blank Chance reads as 0 and is rejected, so every stored type has a positive
                // chance.
                if (chance <= 0)
                {
                    Debug.LogWarning("Wrong item 'Chance' value (" + chance + ") in file '" + csvDisassembleSettingsFile +
                        "' as row #" + row + "! (skipped)");
                    continue;
                }

                var valueMin = CsvReader.csvValueToFloat(data[csvHeader["ValueMin"], row], 0);
                var valueMax = CsvReader.csvValueToFloat(data[csvHeader["ValueMax"], row], 0);
                // Written as negated comparisons so a NaN value also fails. For example, min 2
                // with max 1 is skipped, while min 1 with max 1 is kept.
                if (!(valueMin > 0) || !(valueMin <= valueMax))
                {
                    Debug.LogWarning("Wrong item 'ValueMin' (" + valueMin + ") and 'ValueMax' (" + valueMax + ") values in file '" + csvDisassembleSettingsFile +
                        "' as row #" + row + "! (skipped)");
                    continue;
                }

                // Dictionary.Add throws if the same Type appears on two valid rows.
                disassembleSettings.RewardsChances.Add(type, new DisassembleSettings.RewardInfo { Chance = chance, ValueMin = valueMin, ValueMax = valueMax });
            }

            // A blank ResourcesLevel reads as -1, and that row contributes no resource count.
            var resourcesLevel = CsvReader.csvValueToInt(data[csvHeader["ResourcesLevel"], row], -1);
            if (resourcesLevel >= 0)
            {
                // The level cell is only compared with the next index and logged on mismatch; the
                // value is always appended at that index.
                if (resourcesLevel != disassembleSettings.ResourcesCount.Count)
                {
                    Debug.LogWarning("Wrong 'Level' value at line #" + row + " in file '" + csvDisassembleSettingsFile + "' (value=" +
                        resourcesLevel + ", expected=" + disassembleSettings.ResourcesCount.Count + ") (ignorred)");
                }

                // Blank cells read as -1; the warning below does not stop the value from being
                // stored.
                var resourcesCount = CsvReader.csvValueToFloat(data[csvHeader["ResourcesCount"], row], -1);
                if (resourcesCount <= 0)
                {
                    Debug.LogWarning("Wrong item 'ResourcesCount' value (" + resourcesCount + ") in file '" + csvDisassembleSettingsFile +
                        "' as row #" + row + "! (ignorred)");
                }

                disassembleSettings.ResourcesCount.Add(resourcesCount);
            }
        }

        return true;
    }

    /// <summary>
    /// Reads equipment rows line by line, so each row may carry a variable number of trailing stat
    /// groups.
    /// </summary>
    private bool loadEquipment()
    {
        EquipsDB = new Dictionary<string, EquipmentItemData>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvEquipmentsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load equipment items from file '" + csvEquipmentsFile + "'!");
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            // A line too short to reach the ItemId column is skipped silently.
            if (tokens.Length <= csvHeader["ItemId"])
                continue;

            var itemId   = tokens[csvHeader["ItemId"]];
            if (string.IsNullOrEmpty(itemId))
                continue;

            // Checked against AllItemsDB, so within one Reload any repeated equipment id is
            // skipped in favour of the first.
            if (AllItemsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Item '" + itemId + "' is duplicated in file '"+ csvEquipmentsFile + "' at line#"+ line + " (skipped)");
                continue;
            }

            var stats = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();                
            // Stats come in groups of three starting at the StatId column: name, first modifier
            // value, second modifier value. With StatId at column 5, the groups are at 5-7, 8-10
            // and so on.
            for (var tok = csvHeader["StatId"]; tok < tokens.Length; tok += 3)
            {
                var statId = tokens[tok];
                if(string.IsNullOrEmpty(statId))
                    continue;

                // Enum.Parse throws on a name that is not a StatId member, which aborts the whole
                // load.
                var stat = (StatsDB.StatId) System.Enum.Parse(typeof(StatsDB.StatId), statId);
                // A repeated stat on one row keeps its first group.
                if (stats.ContainsKey(stat))
                    continue;

                // The two modifier cells use 0 and 1 as their fallbacks when blank or unreadable.
                stats.Add(stat, new StatsDB.StatModifier(CsvReader.csvValueToFloat(tokens[tok + 1], 0), 
                                                            CsvReader.csvValueToFloat(tokens[tok + 2], 1)));
            }

            // An item that no known hero can use is skipped entirely.
            var heroes = csvValueToHeroesIds(tokens[csvHeader["Heroes"]]);
            if (heroes == PlayerInfo.HeroId.None)
            {
                Debug.LogWarning("No suitable heroes set for item with id '" + itemId + "' in file '" + csvEquipmentsFile + "' at line#" + line + " (skipped)");
                continue;
            }

            var type = (InventoryItem.Type)System.Enum.Parse(typeof(InventoryItem.Type), tokens[csvHeader["Type"]]);
            // Only items whose type has the Body bit read the Skin cell; every other item gets an
            // empty skin.
            var skin = ((type & InventoryItem.Type.Body) != 0) ? tokens[csvHeader["Skin"]] : string.Empty;

            var newEquip = new EquipmentItemData {
                ItemId            = itemId,
                SuitableHeroes    = heroes,
                ItemType          = type,
                Tier              = CsvReader.csvValueToInt(tokens[csvHeader["Tier"]], 0),
                Skin              = skin,
                MinLevel          = CsvReader.csvValueToInt(tokens[csvHeader["MinLevel"]], 0),
                OrbSlots          = CsvReader.csvValueToInt(tokens[csvHeader["Slots"]], 0),
                SellCost          = CsvReader.csvValueToInt(tokens[csvHeader["SellCost"]], 0),
                DisassembleGold   = CsvReader.csvValueToInt(tokens[csvHeader["DisassembleGold"]], 0),
                BaseStats         = stats,
            };

            EquipsDB.Add(itemId, newEquip);
            AllItemsDB.Add(itemId, newEquip);
        }
        return true;
    }

    /// <summary>
    /// Reads special effects, each row carrying a variable number of four-cell stat bonus groups.
    /// </summary>
    private bool loadSpecials()
    {
        SpecialsDB = new Dictionary<string, EquipmentSpecialData>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvSpecialsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load equipment special effects from file '" + csvSpecialsFile + "'!");
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            if (tokens.Length <= csvHeader["SpecialId"])
                continue;

            var specialId   = tokens[csvHeader["SpecialId"]];
            if (string.IsNullOrEmpty(specialId))
            {
                Debug.LogWarning("SpecialId is empty in file '" + csvSpecialsFile + "' at line#" + line + " (skipped)!");
                continue;
            }
            // The first row with an id wins; later rows with the same id are logged and skipped.
            if (SpecialsDB.ContainsKey(specialId))
            {
                Debug.LogWarning("SpecialId is duplicated in file '" + csvSpecialsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var disassembleDustRarityStr = tokens[csvHeader["DisassembleDustRarity"]];
            Rarity disassembleDustRarity;
            // Blank or unknown dust rarity skips the special rather than defaulting.
            if (string.IsNullOrEmpty(disassembleDustRarityStr) ||
                !System.Enum.IsDefined(typeof(Rarity), disassembleDustRarityStr))
            {
                Debug.LogWarning("Wrong DisassembleDustRarity value ('" + disassembleDustRarityStr + "') is set for special with Id '" + specialId +
                    "' in file '" + csvSpecialsFile + "' at line#" + line + " (skipped)!");
                continue;
            }
            disassembleDustRarity = (Rarity)System.Enum.Parse(typeof(Rarity), disassembleDustRarityStr);

            // The -1 fallback is out of the enum's range, so it marks text that matched no
            // SpecialTypes member.
            var specialType = Utility.EnumFromString(tokens[csvHeader["SpecialType"]], (EquipmentSpecialData.SpecialTypes) (-1));
            if (specialType == (EquipmentSpecialData.SpecialTypes) (-1))
            {
                Debug.LogWarning("Wrong SpecialType value ('" + specialType + "') is set for special with Id '" + specialId +
                    "' in file '" + csvSpecialsFile + "' at line#" + line + " (skipped)!");
                continue;
                
            }

            var bonuses = new List<EquipmentSpecialData.StatBonus>();
            // Groups of four from the StatId column: stat name, function, min, max. Blank stat
            // names leave a group out.
            for (var tok = csvHeader["StatId"]; tok < tokens.Length; tok += 4 )
            {
                var statId = tokens[tok];
                if (string.IsNullOrEmpty(statId))
                    continue;
                
                bonuses.Add(new EquipmentSpecialData.StatBonus {
                    ParameterName   = statId,
                    Funtion         = tokens[tok + 1],
                    MinValue        = CsvReader.csvValueToFloat(tokens[tok + 2], 0),
                    MaxValue        = CsvReader.csvValueToFloat(tokens[tok + 3], 0)
                });
            }

            // SpecialsDB.Add cannot throw here because duplicate ids were skipped above.
            SpecialsDB.Add(specialId, new EquipmentSpecialData {
                SpecialId                   = specialId,
                SpecialType                 = specialType,
                DisassembleDustRarity       = disassembleDustRarity,
                DisassembleDustAmount       = CsvReader.csvValueToInt(tokens[csvHeader["DisassembleDustAmount"]], 0),
                RarityPoints                = CsvReader.csvValueToInt(tokens[csvHeader["RarityPoints"]], 0),
                AffixType                   = Utility.EnumFromString(tokens[csvHeader["AffixType"]], (SpecialAffixType) (-1)),
                Bonuses                     = bonuses,
                CpAbsMin                    = CsvReader.csvValueToInt(tokens[csvHeader["CpAbsMin"]], 0),
                CpAbsMax                    = CsvReader.csvValueToInt(tokens[csvHeader["CpAbsMax"]], 0),
            });
        }

        return true;
    }

    /// <summary>
    /// Links equipment to specials: each row adds SpecialId and chance pairs into the
    /// AvailableSpecials of an already loaded item.
    /// </summary>
    private bool loadEquipmentSpecials()
    {
        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvEquipmentSpecialsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load equipment special chances from file '" + csvEquipmentSpecialsFile + "'!");
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            if (tokens.Length <= csvHeader["ItemId"])
                continue;

            var itemId   = tokens[csvHeader["ItemId"]];
            if (string.IsNullOrEmpty(itemId))
                continue;

            // Only ids loaded by loadEquipment can receive specials.
            if (!EquipsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Unknown item with id '" + itemId + "' in file '" + csvEquipmentSpecialsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var equip = EquipsDB[itemId];
            // Only the first row that added at least one special per item is used; a row that
            // added nothing does not block a later one.
            if (equip.AvailableSpecials != null && equip.AvailableSpecials.Count > 0)
            {
                Debug.LogWarning("Duplicated specials for item with id '" + itemId + "' in file '" + csvEquipmentSpecialsFile + "' at line#" + line + " (skipped)!");
                continue;
            }
            // Pairs from the SpecialId column: special id, then its chance.
            for (var tok = csvHeader["SpecialId"]; tok < tokens.Length; tok += 2)
            {
                var specialId = tokens[tok];
                if (string.IsNullOrEmpty(specialId)) continue;

                if (!SpecialsDB.ContainsKey(specialId))
                {
                    Debug.LogWarning("Unknown SpecialId '" + specialId + "' in cell [" + tok + ":" + line + "] in file '" + 
                        csvEquipmentSpecialsFile + "' (skipped)!");
                    continue;
                }

                if (equip.AvailableSpecials.ContainsKey(specialId))
                {
                    Debug.LogWarning("Duplicated SpecialId '" + specialId + "' in cell [" + tok + ":" + line + "] in file '" + 
                        csvEquipmentSpecialsFile + "' (skipped)!");
                    continue;
                }

                // A blank chance reads as -1 and is rejected, while a chance of 0 is accepted and
                // stored.
                var chance = CsvReader.csvValueToFloat(tokens[tok + 1], -1);
                if (chance < 0)
                {
                    Debug.LogWarning("Missed chanse for SpecialId '" + specialId + "' in cell [" + tok + ":" + line + "] in file '" + 
                        csvEquipmentSpecialsFile + "' (skipped)!");
                    continue;
                }

                equip.AvailableSpecials.Add(specialId, chance);
            }
        }

        return true;
    }

    /// <summary>
    /// Reads crafting resources, one rarity and stack size per row.
    /// </summary>
    private bool loadResources()
    {
        ResourcesDB = new Dictionary<string, ResourceItemData>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvResourcesFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load equipment special chances from file '" + csvResourcesFile + "'!");
            return false;
        }

        // These checks only log the missing header, with no separate file-level error.
        if (!checkHeader("ItemId", csvHeader, csvResourcesFile) ||
            !checkHeader("Rarity", csvHeader, csvResourcesFile) ||
            !checkHeader("MaxStack", csvHeader, csvResourcesFile))
        {
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            if (tokens.Length <= csvHeader["ItemId"])
                continue;

            var itemId   = tokens[csvHeader["ItemId"]];
            if (string.IsNullOrEmpty(itemId))
                continue;

            var rarityStr = tokens[csvHeader["Rarity"]];
            if (string.IsNullOrEmpty(rarityStr) || !System.Enum.IsDefined(typeof(Rarity), rarityStr))
            {
                Debug.LogWarning("Wrong rarity '" + rarityStr + "' for resource id '" + itemId + "' in file '" + csvResourcesFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            // Checked after the rarity so a row with a bad rarity logs the rarity warning even if
            // its id repeats.
            if (AllItemsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Duplicated resources with id '" + itemId + "' in file '" + csvResourcesFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            // MaxStack, Cost and CristallsCost fall back to 1, not 0, when a cell is blank or
            // unreadable.
            var newRes = new ResourceItemData {
                ItemId        = itemId,
                Rarity        = (Rarity)System.Enum.Parse(typeof(Rarity), rarityStr),
                MaxStackCount = CsvReader.csvValueToInt(tokens[csvHeader["MaxStack"]], 1),
                SellCost      = CsvReader.csvValueToInt(tokens[csvHeader["Cost"]], 1),
                CrystalsCost  = CsvReader.csvValueToInt(tokens[csvHeader["CristallsCost"]], 1),
            };
            ResourcesDB.Add(itemId, newRes);
            AllItemsDB.Add(itemId, newRes);
        }

        return true;
    }

    /// <summary>
    /// Reads reward items, each a count range of some other item or a built-in reward.
    /// </summary>
    private bool loadRewardItems()
    {
        RewardItemsDB = new Dictionary<string, RewardItemData>();

        var data = CsvReader.LoadFromResources(csvRewardItemsFile);
        var csvHeader = CsvReader.ReadHeaders(data);
        if (!checkHeader("ItemId", csvHeader, csvRewardItemsFile) ||
            !checkHeader("RewardItemId", csvHeader, csvRewardItemsFile) ||
            !checkHeader("MinCount", csvHeader, csvRewardItemsFile) ||
            !checkHeader("MaxCount", csvHeader, csvRewardItemsFile))
        {
            return false;
        }

        // Rows run from bottom to top, so for a repeated id the lowest row wins, and a reward item
        // can point at another reward item defined below it but not above it.
        for (int line = data.GetLength(1) - 1; line >= 1; --line)
        {
            var itemId = data[csvHeader["ItemId"], line];
            if (string.IsNullOrEmpty(itemId))
                continue;

            if (AllItemsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Duplicated item with id '" + itemId + "' in file '" + csvRewardItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            // Both tables gain every id together, so this check only repeats the AllItemsDB check
            // above.
            if (RewardItemsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Duplicated RewardItem with id '" + itemId + "' in file '" + csvRewardItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var rewardItemId = data[csvHeader["RewardItemId"], line];
            // The target must be a built-in reward id or an item already loaded, meaning
            // equipment, resources or reward items from lower rows; potions and chests are not
            // loaded yet.
            if (!IsRewardItemId(rewardItemId) && !AllItemsDB.ContainsKey(rewardItemId))
            {
                Debug.LogWarning("Unknown RewardItemId '" + rewardItemId + "' is set for Reward Item with id '" + 
                    itemId + "' in file '" + csvRewardItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var minCount = CsvReader.csvValueToInt(data[csvHeader["MinCount"], line], 0);
            var maxCount = CsvReader.csvValueToInt(data[csvHeader["MaxCount"], line], 0);
            // Requires 0 <= min <= max and max > 0. For example, 0 to 5 is kept, while 3 to 2 and
            // 0 to 0 are skipped.
            if (minCount < 0 || maxCount <= 0 || maxCount < minCount)
            {
                Debug.LogWarning("Wrong MinGold or MaxGold values for item with id '" + itemId + "' in file '" + csvRewardItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var newRewardItem = new RewardItemData {
                ItemId = itemId,
                RewardItemId = rewardItemId,
                MinCount = minCount,
                MaxCount = maxCount,
            };
            RewardItemsDB.Add(itemId, newRewardItem);
            AllItemsDB.Add(itemId, newRewardItem);
        }

        return true;
    }

    /// <summary>
    /// Reads potions bottom to top, like reward items, so the lowest row wins for a repeated id.
    /// </summary>
    private bool loadPotions()
    {
        PotionsDB = new Dictionary<string, PotionItemData>();

        var data = CsvReader.LoadFromResources(csvPotionsItemsFile);
        var csvHeader = CsvReader.ReadHeaders(data);
        if (!checkHeader("ItemId", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("MaxStack", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("Cost", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("CristallsCost", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("Type", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("Rarity", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("Value", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("Duration", csvHeader, csvPotionsItemsFile) ||
            !checkHeader("CooldownTime", csvHeader, csvPotionsItemsFile))
        {
            return false;
        }

        for (int line = data.GetLength(1) - 1; line >= 1; --line)
        {
            var itemId = data[csvHeader["ItemId"], line];
            if (string.IsNullOrEmpty(itemId))
                continue;

            if (AllItemsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Duplicated item with id '" + itemId + "' in file '" + csvPotionsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            if (PotionsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Duplicated PotionItem with id '" + itemId + "' in file '" + csvPotionsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            // Blank or zero stack size is rejected; each stored potion stacks at least one.
            var maxStackCount = CsvReader.csvValueToInt(data[csvHeader["MaxStack"], line], 0);
            if (maxStackCount < 1)
            {
                Debug.LogWarning("Wrong MaxStack value in potion with id '" + itemId + "' in file '" + csvPotionsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var type = data[csvHeader["Type"], line];
            // The type must match a PotionType member name exactly, or the potion is skipped.
            if (type == null || !System.Enum.IsDefined(typeof(PotionItemData.PotionType), type))
            {
                Debug.LogWarning("Wrong Type value ('" + type + "') in potion with id '" + itemId + "' in file '" + csvPotionsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var rarityStr = data[csvHeader["Rarity"], line];
            if (string.IsNullOrEmpty(rarityStr) || !System.Enum.IsDefined(typeof(Rarity), rarityStr))
            {
                Debug.LogWarning("Wrong rarity '" + rarityStr + "' for potion id '" + itemId + "' in file '" + csvPotionsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }
            var rarity = (Rarity) System.Enum.Parse(typeof(Rarity), rarityStr);

            var newPotion = new PotionItemData {
                ItemId        = itemId,
                SellCost      = CsvReader.csvValueToInt(data[csvHeader["Cost"], line], 0),
                CrystalsCost  = CsvReader.csvValueToInt(data[csvHeader["CristallsCost"], line], 0),
                MaxStackCount = maxStackCount,
                Type          = (PotionItemData.PotionType) System.Enum.Parse(typeof(PotionItemData.PotionType), type),
                Value         = CsvReader.csvValueToFloat(data[csvHeader["Value"], line], 0),
                Duration      = CsvReader.csvValueToFloat(data[csvHeader["Duration"], line], 0),
                CooldownTime  = CsvReader.csvValueToFloat(data[csvHeader["CooldownTime"], line], 0),
                MinLevel      = CsvReader.csvValueToInt(data[csvHeader["MinLevel"], line], 0),
                Rarity        = rarity,
                ChargesCount  = CsvReader.csvValueToInt(data[csvHeader["ChargesCount"], line], 0),
            };

            PotionsDB.Add(itemId, newPotion);
            AllItemsDB.Add(itemId, newPotion);
        }

        return true;
    }

    /// <summary>
    /// Reads chests line by line, each with a count range and a variable list of four-cell drop
    /// groups.
    /// </summary>
    private bool loadChests()
    {
        ChestsDB = new Dictionary<string, ChestItemData>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvChestsItemsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load chests items from file '" + csvChestsItemsFile + "'!");
            return false;
        }

        if (!checkHeader("ItemId", csvHeader, csvChestsItemsFile) ||
            !checkHeader("MinItems", csvHeader, csvChestsItemsFile) ||
            !checkHeader("MaxItems", csvHeader, csvChestsItemsFile) ||
            !checkHeader("DropItemId", csvHeader, csvChestsItemsFile) ||
            !checkHeader("Weight", csvHeader, csvChestsItemsFile) ||
            !checkHeader("MinValue", csvHeader, csvChestsItemsFile) ||
            !checkHeader("MaxValue", csvHeader, csvChestsItemsFile))
        {
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            if (tokens.Length <= csvHeader["ItemId"])
                continue;

            var itemId = tokens[csvHeader["ItemId"]];
            if (string.IsNullOrEmpty(itemId))
                continue;

            if (AllItemsDB.ContainsKey(itemId))
            { 
                Debug.LogWarning("Duplicated item with id '" + itemId + "' in file '" + csvChestsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            if (ChestsDB.ContainsKey(itemId))
            {
                Debug.LogWarning("Duplicated DropItem with id '" + itemId + "' in file '" + csvChestsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var minItems = CsvReader.csvValueToInt(tokens[csvHeader["MinItems"]], 0);
            var maxItems = CsvReader.csvValueToInt(tokens[csvHeader["MaxItems"]], 0);
            // Same range rule as reward items: 0 <= MinItems <= MaxItems and MaxItems > 0.
            if (minItems < 0 || maxItems <= 0 || maxItems < minItems)
            {
                Debug.LogWarning("Wrong MinGold or MaxGold values for item with id '" + itemId + "' in file '" + csvChestsItemsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var items = new List<ChestItemData.ItemDropRate>();
            // Groups of four from the DropItemId column: item id, chance, min value, max value.
            // The loop stops before an incomplete group.
            for (var tok = csvHeader["DropItemId"]; tok + 3 < tokens.Length; tok += 4)
            {
                var dropItemId = tokens[tok];
                if (string.IsNullOrEmpty(dropItemId))
                    continue;
                
                // Drops may name equipment, resources, reward items, potions, or chests from
                // earlier lines.
                if (!AllItemsDB.ContainsKey(dropItemId))
                {
                    Debug.LogWarning("Unknown DropItemId '" + dropItemId + "' is set for Drop Item with id '" + 
                        itemId + "' in file '" + csvChestsItemsFile + "' at line#" + line + " (skipped)!");
                    continue;
                }

                items.Add(new ChestItemData.ItemDropRate {
                    DropItemId = dropItemId,
                    Chance = CsvReader.csvValueToFloat(tokens[tok + 1], 0),
                    MinValue = CsvReader.csvValueToFloat(tokens[tok + 2], 0),
                    MaxValue = CsvReader.csvValueToFloat(tokens[tok + 3], 0),
                });
            }

            // Only a warning: a chest with MaxItems 3 and two valid drops is still stored with
            // those two drops.
            if (items.Count < maxItems)
            {
                Debug.LogWarning("Not enough drop items for chest '" + itemId + "', need at least " + maxItems + " items. in file '" + 
                    csvChestsItemsFile + "' at line#" + line + "!");
            }

            var newChest = new ChestItemData {
                ItemId = itemId,
                MinItems = minItems,
                MaxItems = maxItems,
                PossibleItems = items,
            };

            ChestsDB.Add(itemId, newChest);
            AllItemsDB.Add(itemId, newChest);
        }

        return true;
    }

    /// <summary>
    /// Reads shop entries and their reward lists; the loader depends on every item table being
    /// filled first.
    /// </summary>
    private bool loadShopItems()
    {
        ShopItemsDB = new Dictionary<string, ShopItemInfo>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvShopItemsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load shop items from file '" + csvShopItemsFile + "'!");
            return false;
        }

        if (!checkHeader("StoreItemId", csvHeader, csvShopItemsFile) ||
            !checkHeader("ShopIndex", csvHeader, csvShopItemsFile) ||
            !checkHeader("Icon", csvHeader, csvShopItemsFile) ||
            !checkHeader("SuitableHeroes", csvHeader, csvShopItemsFile) ||
            !checkHeader("ProductAndroid", csvHeader, csvShopItemsFile) ||
            !checkHeader("ProductAmazon", csvHeader, csvShopItemsFile) ||
            !checkHeader("ProductIOS", csvHeader, csvShopItemsFile) ||
            !checkHeader("GoldCost", csvHeader, csvShopItemsFile) ||
            !checkHeader("CrystalsCost", csvHeader, csvShopItemsFile) ||
            !checkHeader("MinLevel", csvHeader, csvShopItemsFile) ||
            !checkHeader("RewardItemId", csvHeader, csvShopItemsFile) ||
            !checkHeader("Rarity", csvHeader, csvShopItemsFile) ||
            !checkHeader("Count", csvHeader, csvShopItemsFile) ||
            !checkHeader("Category", csvHeader, csvShopItemsFile) ||
            !checkHeader("Hot", csvHeader, csvShopItemsFile))
        {
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);
            // Lines that cannot reach the StoreItemId column, or leave it blank, are skipped
            // silently.
            if (tokens.Length <= csvHeader["StoreItemId"] || string.IsNullOrEmpty(tokens[csvHeader["StoreItemId"]]))
                continue;

            var shopItemId = tokens[csvHeader["StoreItemId"]];

            // Entries with no known hero are skipped so that every stored entry has at least one
            // hero bit.
            var heroes = csvValueToHeroesIds(tokens[csvHeader["SuitableHeroes"]]);
            if (heroes == PlayerInfo.HeroId.None)
            {
                Debug.LogWarning("No suitable heroes set for item with id '" + shopItemId + "' in file '" + 
                    csvShopItemsFile + "' at line#" + line + " (skipped)");
                continue;
            }

            var rewards = new List<RewardItemInfo>();
            // Groups of three from the RewardItemId column: item id, rarity, count. The loop stops
            // before an incomplete group.
            for (var tok = csvHeader["RewardItemId"]; tok + 2 < tokens.Length; tok += 3)
            {
                var rewardItemId = tokens[tok];
                if (string.IsNullOrEmpty(rewardItemId))
                    continue;
                
                // Looked up only in AllItemsDB with no IsRewardItemId fallback, so a built-in id
                // such as the gold one is accepted only if some loaded file defines an item with
                // that id.
                var item = getItemByID(rewardItemId);
                if (item == null)
                {
                    Debug.LogWarning("Unknown reward item with id='" + rewardItemId + "' in file '" + csvShopItemsFile + "' at row '#" +
                        line + "' at cell #'" + tok + "'! (skipped)");
                    continue;
                }

                // Blank rarity uses the Common fallback.
                var rarity = Utility.EnumFromString(tokens[tok+1], Rarity.Common);
                var count  = CsvReader.csvValueToInt(tokens[tok+2], 0);
                rewards.Add(new RewardItemInfo { ItemId = rewardItemId, Count = count, Rarity = rarity });
            }

            // No duplicate check is made here, so Dictionary.Add throws on a repeated StoreItemId
            // and aborts the load.
            ShopItemsDB.Add(shopItemId, new ShopItemInfo {
                ShopItemId = shopItemId,
                Category = Utility.EnumFromString(tokens[csvHeader["Category"]], ShopCategory.None),
                ShopIndex = CsvReader.csvValueToInt(tokens[csvHeader["ShopIndex"]], -1),
                Icon = tokens[csvHeader["Icon"]],
                SuitableHeroes = heroes,
                ProductAndroid = tokens[csvHeader["ProductAndroid"]],
                ProductAmazon = tokens[csvHeader["ProductAmazon"]],
                ProductIOS = tokens[csvHeader["ProductIOS"]],
                GoldCost = CsvReader.csvValueToInt(tokens[csvHeader["GoldCost"]], 0),
                CrystalsCost = CsvReader.csvValueToInt(tokens[csvHeader["CrystalsCost"]], 0),
                MinLevel = CsvReader.csvValueToInt(tokens[csvHeader["MinLevel"]], 0),
                IsHot = !string.IsNullOrEmpty(tokens[csvHeader["Hot"]]),
                CheckInventoryItemId = tokens[csvHeader["CheckInventoryItemId"]],
                Rewards = rewards,
            });
        }

        return true;
    }

    /// <summary>
    /// Reads discounts bottom to top, so for a repeated DiscountId the lowest row wins.
    /// </summary>
    private bool loadShopDiscounts()
    {
        ShopDiscountsDB = new Dictionary<string, ShopDiscountInfo>();

        var data = CsvReader.LoadFromResources(csvShopDiscountsFile);
        var csvHeader = CsvReader.ReadHeaders(data);
        if (!checkHeader("DiscountId", csvHeader, csvShopDiscountsFile) ||
            !checkHeader("Weight", csvHeader, csvShopDiscountsFile) ||
            !checkHeader("ShopItemId", csvHeader, csvShopDiscountsFile) ||
            !checkHeader("ProductAndroid", csvHeader, csvShopDiscountsFile) ||
            !checkHeader("ShopIcon", csvHeader, csvShopDiscountsFile))
        {
            return false;
        }

        for (int line = data.GetLength(1) - 1; line >= 1; --line)
        {
            var discountId = data[csvHeader["DiscountId"], line];
            if (string.IsNullOrEmpty(discountId))
                continue;

            if (ShopDiscountsDB.ContainsKey(discountId))
            {
                Debug.LogWarning("Duplicated discount with id '" + discountId + "' in file '" + csvShopDiscountsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var weight = CsvReader.csvValueToInt(data[csvHeader["Weight"], line], 0);

            var shopItemId = data[csvHeader["ShopItemId"], line];
            // Discounts are stored only for shop items that loaded, so a skipped shop entry drops
            // its discounts too.
            if (string.IsNullOrEmpty(shopItemId) || !ShopItemsDB.ContainsKey(shopItemId))
            {
                Debug.LogWarning("Wrong ShopItemId value ('" + shopItemId + "') in discount with id '" + discountId +
                    "' in file '" + csvShopDiscountsFile + "' at line#" + line + " (skipped)!");
                continue;       
            }

            var newDiscount = new ShopDiscountInfo {
                DiscountId = discountId,
                Weight = weight,
                ShopItemId = shopItemId,
                ProductAndroid = data[csvHeader["ProductAndroid"], line],
                ProductAmazon = data[csvHeader["ProductAmazon"], line],
                ProductIOS = data[csvHeader["ProductIOS"], line],
                ShopIcon = data[csvHeader["ShopIcon"], line],
            };
            ShopDiscountsDB.Add(discountId, newDiscount);
        }
        
        return true;
    }

    /// <summary>
    /// itemId must not be null, as Dictionary.ContainsKey throws on a null key.
    /// </summary>
    private InventoryItemData getItemByID(string itemId)
    {
        return AllItemsDB.ContainsKey(itemId) ? AllItemsDB[itemId] : null;
    }

    /// <summary>
    /// Returns null for an unknown special id.
    /// </summary>
    public static EquipmentSpecialData GetSpecialData(string specialId)
    {
        return Instance.SpecialsDB.ContainsKey(specialId) ? Instance.SpecialsDB[specialId] : null;
    }

    /// <summary>
    /// Logs the missing column with the file name so each loader can fail with a single expression.
    /// </summary>
    private bool checkHeader(string headerName, Dictionary<string, int> headers, string fileName)
    {
        if (!headers.ContainsKey(headerName))
        {
            Debug.LogError("Missed header '" + headerName + "' in file '" + fileName + "'!");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Turns a semicolon-separated list of hero names into a bit set. For example, two valid names
    /// give the OR of both bits, an unknown name is logged and dropped, and an empty cell gives
    /// None.
    /// </summary>
    private PlayerInfo.HeroId csvValueToHeroesIds(string value)
    {
        var heroesIdSum = PlayerInfo.HeroId.None;
        if(!string.IsNullOrEmpty(value))
        {
            var idsTokens = value.Split(';');
            foreach (var id in idsTokens) 
            {
                // Names must match exactly; a space after a semicolon makes that name unknown.
                if(System.Enum.IsDefined(typeof(PlayerInfo.HeroId), id))
                {
                    heroesIdSum |= (PlayerInfo.HeroId)System.Enum.Parse(typeof(PlayerInfo.HeroId), id);
                } else {
                    Debug.LogWarning("Unknown heroId: '" + id + "'");
                }
            }
        }
        return heroesIdSum;
    }

    /// <summary>
    /// Member order matters: Gold columns in the upgrade file are required for every member, and
    /// MaxResourceRarity is compared against this order.
    /// </summary>
    public enum Rarity
    {
        Common,
        Good,
        Magic,
        Rare,
        Epic,
        Unique,
    }

    /// <summary>
    /// None is the fallback for a blank or unreadable Category cell, and no GetShopItems request
    /// for a real category returns such entries.
    /// </summary>
    public enum ShopCategory
    {
        None,
        Gold,
        Crystals,
        Packs,
        Potions,
        Chests,
    }

    /// <summary>
    /// None is a real member with value 2, unlike the -1 fallback loadSpecials uses for unreadable
    /// affix text.
    /// </summary>
    public enum SpecialAffixType
    {
        Prefix,
        Suffix,
        None,
    }

    /// <summary>
    /// Merge cost for one rarity, looked up through GetMergeResourcesSettings.
    /// </summary>
    public class MergeResourcesSettings
    {
        public int ResourceCount;
        public int Gold;
    }

    /// <summary>
    /// Reads one merge cost row per rarity; the first row for a rarity wins.
    /// </summary>
    private bool loadMergeSettings()
    {
        MergeSettings = new Dictionary<Rarity, MergeResourcesSettings>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvMergeSettingsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load merge settings from file '" + csvMergeSettingsFile + "'!");
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            // A line too short to reach the Rarity column is skipped silently.
            if (tokens.Length <= csvHeader["Rarity"])
                continue;

            var rarityStr = tokens[csvHeader["Rarity"]];
            if (string.IsNullOrEmpty(rarityStr))
                continue;
            // Common is passed as the fallback, so an unreadable rarity can land on the Common key
            // and then collide with the real Common row in the duplicate check.
            var rarity = Utility.EnumFromString(rarityStr, Rarity.Common);

            if (MergeSettings.ContainsKey(rarity))
            {
                Debug.LogWarning("Rarity duplicate '" + rarity + "' in file '" +
                    csvMergeSettingsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            MergeSettings.Add(rarity, new MergeResourcesSettings {
                Gold = CsvReader.csvValueToInt(tokens[csvHeader["Gold"]], 0),
                ResourceCount = CsvReader.csvValueToInt(tokens[csvHeader["ResourceCount"]], 0),
            });
        }

        return true;
    }

    /// <summary>
    /// Reads one boost row per scroll type.
    /// </summary>
    private bool loadBoosts()
    {
        BoostsDB = new Dictionary<HeroStats.ScrollType, BoostInfo>();

        Dictionary<string, int> csvHeader;
        var lines = CsvReader.LoadLines(csvBoostsFile, out csvHeader);
        if (lines == null || csvHeader == null)
        {
            Debug.LogError("Failed to load boosts from file '" + csvBoostsFile + "'!");
            return false;
        }

        if (!checkHeader("BoostType", csvHeader, csvBoostsFile) ||
            !checkHeader("Value", csvHeader, csvBoostsFile) ||
            !checkHeader("GoldCost", csvHeader, csvBoostsFile) ||
            !checkHeader("CrystalsCost", csvHeader, csvBoostsFile))
        {
            return false;
        }

        for (int line = 1, lim = lines.Length; line < lim; ++line)
        {
            var tokens = CsvReader.SplitCsvLine(lines[line]);

            if (tokens.Length <= csvHeader["BoostType"])
                continue;

            var boostTypeStr = tokens[csvHeader["BoostType"]];
            if (string.IsNullOrEmpty(boostTypeStr))
                continue;

            // HeroStats.ScrollTypeNone serves as the fallback and as the marker for text that
            // matched no scroll type.
            var boostType = Utility.EnumFromString(boostTypeStr, HeroStats.ScrollTypeNone);
            if (boostType == HeroStats.ScrollTypeNone)
            {
                Debug.LogWarning("Unknown boost type '" + boostType + "' in file '" +
                    csvBoostsFile + "' at line#" + line + " (skipped)!");
                continue;
            }

            var boostInfo = new BoostInfo
            {
                Value = CsvReader.csvValueToFloat(tokens[csvHeader["Value"]], 0),
                GoldCost = CsvReader.csvValueToInt(tokens[csvHeader["GoldCost"]], 0),
                CrystalsCost = CsvReader.csvValueToInt(tokens[csvHeader["CrystalsCost"]], 0),
            };
            // No duplicate check is made here, so Dictionary.Add throws on a second row for the
            // same boost type.
            BoostsDB.Add(boostType, boostInfo);
        }

        return true;
    }
}
