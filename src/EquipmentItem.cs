/*
 * Models an equippable item whose level and list of specials set its rarity, stats, display name
 * and sell price. It also defines the specials, which can add stat modifiers and react to combat
 * events. The item copies its data's base stats into a private table and scales them by level and
 * rarity. It then merges them, with each special's modifiers, into a caller's stat table. Rarity
 * comes from the specials, so the stat table is rebuilt after Deserialize restores level and
 * specials, and after HACK_SetLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using CymeVik;


public class EquipmentItem : InventoryItem
{
    const string jsonSpecialsKeyString = "Specials";
    const string jsonLevelKeyString = "Level";


    /// <summary>
    /// Public and mutable but read by Rarity; after changing it, call HACK_UpdateItemStats so the
    /// scaled stats follow the new rarity.
    /// </summary>
    public List<BaseEquipmentItemSpecial> Specials = new List<BaseEquipmentItemSpecial>();
	
	/// <summary>
	/// Replaced as a whole rather than edited, so the StatModifier instances in the data's
	/// BaseStats are never changed through this table.
	/// </summary>
	private Dictionary<StatsDB.StatId,StatsDB.StatModifier> itemStats = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();
	
	/// <summary>
	/// Specials is still empty here, so the first stat build uses level 0 and the rarity of an item
	/// with no specials, which is Common.
	/// </summary>
	protected EquipmentItem(InventoryItemData data) : base(data)
    {
        Level = 0;
        HACK_UpdateItemStats();
    }
    
    public int Level { get; private set; }
    
	public EquipmentItemData EquipmentData { get { return (EquipmentItemData)Data; } }
	
	public static EquipmentItem Internal_CreateItem(InventoryItemData data)
	{
		return new EquipmentItem(data);
	}

    /// <summary>
    /// Merges this item into a running stat table by summing adds and multiplying multipliers per
    /// stat, then lets each special merge its own. Example: target add 5, mul 1.1 with item add 3,
    /// mul 1.2 gives add 8, mul 1.32.
    /// </summary>
    public void ApplyStatsModifiers(ref Dictionary<StatsDB.StatId,StatsDB.StatModifier> targetStats)
    {
        foreach (var statInfo in itemStats)
        {
            if (targetStats.ContainsKey(statInfo.Key))
            {
                targetStats[statInfo.Key].add += statInfo.Value.add;
                targetStats[statInfo.Key].mul *= statInfo.Value.mul;
            }
            else
            {
                // New entries get a copy because later merges mutate StatModifier in place;
                // storing this item's instance would let other items change its stats.
                targetStats.Add(statInfo.Key, new StatsDB.StatModifier(statInfo.Value.add, statInfo.Value.mul));
            }
        }

        foreach (var special in Specials)
        {
            special.ApplyStatsModifiers(ref targetStats);
        }
    }

    public override string StatsString { get { return GetStatsStrings(itemStats); } }

    /// <summary>
    /// Scales positive adds and multipliers above 1 by levelBonus times the rarity bonus; penalties
    /// (add below 0, mul below 1) are left unscaled. Example with multiplier 1.5: add 10 becomes
    /// 15, mul 1.2 becomes 1 + 0.2*1.5 = 1.3.
    /// </summary>
    public static void ApplyBonusesToItemStats(Dictionary<StatsDB.StatId, StatsDB.StatModifier> itemStats, int level, ItemsDB.Rarity rarity)
    {
        ItemsDB.UpgradeSettings upgradeSettings = ItemsDB.GetUpgradeSettings(level);
        float levelBonus = upgradeSettings != null ? upgradeSettings.StatsBonus : 1.0f;
        float multiplier = levelBonus*ItemsDB.GetRarityStatsBonus(rarity);

        // Keys are copied first so the loop can replace values without enumerating the dictionary
        // it writes to.
        List<StatsDB.StatId> modifierKeys = new List<StatsDB.StatId>(itemStats.Keys);
        foreach (StatsDB.StatId key in modifierKeys)
        {
            // Each entry is replaced by a new modifier; adds are rounded to three decimals, e.g. 4
            // * 1.1111 = 4.4444 becomes 4.444, while scaled multipliers are not rounded.
            itemStats[key] = new StatsDB.StatModifier(
                 itemStats[key].add < 0 ? itemStats[key].add : Mathf.Round(itemStats[key].add * multiplier * 1000.0f) / 1000.0f,
                 itemStats[key].mul < 1 ? itemStats[key].mul : 1.0f + (itemStats[key].mul - 1.0f) * multiplier);
        }
    }

    public static string GetStatsStrings(Dictionary<StatsDB.StatId, StatsDB.StatModifier> stats)
    {
        string res = string.Empty;
        foreach (var entry in stats)
        {
            string str = StatsDB.StatModifierDescription(entry.Key, entry.Value);
            if (res.Length > 0)
            {
                res += "\n";
            }

            res += str;
        }

        return res;
    }

    public string SpecialsString
    {
        get
        {
            string res = string.Empty;
            foreach (var special in Specials)
            {
                if (res.Length > 0)
                {
                    res += "\n";
                }

                res += special.DescriptionString();
            }

            return res;
        }
    }

    /// <summary>
    /// True only when the current level has upgrade settings and their Gold table has an entry for
    /// this item's rarity; a missing level or rarity entry both mean not upgradeable.
    /// </summary>
    public bool IsUpgradeable
    {
        get
        {
            ItemsDB.UpgradeSettings upgradeSettings = ItemsDB.GetUpgradeSettings(Level);
            return upgradeSettings != null && upgradeSettings.Gold.ContainsKey(Rarity);
        }
    }

    /// <summary>
    /// Setting the level alone would leave itemStats at the old level's bonus, so the stats are
    /// rebuilt here.
    /// </summary>
    public void HACK_SetLevel(int level)
    {
        Level = level;
        HACK_UpdateItemStats();
    }

    /// <summary>
    /// Base sell price scaled by the rarity coefficient and floored, e.g. 125 * 1.5 = 187.5 gives
    /// 187.
    /// </summary>
    public override int SellGoldAmount()
    {
        return Mathf.FloorToInt(base.SellGoldAmount() * ItemsDB.GetRaritySellGoldCoef(Rarity));
    }

    /// <summary>
    /// For prefixes and suffixes separately, the special with the most RarityPoints wins, with ties
    /// going to the larger Value and then to the earlier special. Example: prefix specials (2
    /// points, 0.4) and (2 points, 0.7) pick the second.
    /// </summary>
    public override string NameString
    {
        get
        {
            //find preffix
            string preffix = null;
            string suffix = null;
            float prevalue = -1;
            float sufvalue = -1;
            int prepoints = -1;
            int sufpoints = -1;
            foreach (BaseEquipmentItemSpecial special in Specials)
            {
                if (special.Data.AffixType == ItemsDB.SpecialAffixType.Prefix)
                {
                    if ((special.Data.RarityPoints > prepoints) || ((special.Data.RarityPoints == prepoints) && (special.Value > prevalue)))
                    {
                        preffix = special.Data.SpecialId;
                        prevalue = special.Value;
                        prepoints = special.Data.RarityPoints;
                    }
                }
                if (special.Data.AffixType == ItemsDB.SpecialAffixType.Suffix)
                {
                    if ((special.Data.RarityPoints > sufpoints) || ((special.Data.RarityPoints == sufpoints) && (special.Value > sufvalue)))
                    {
                        suffix = special.Data.SpecialId;
                        sufvalue = special.Value;
                        sufpoints = special.Data.RarityPoints;
                    }
                }
            }

            string res = base.NameString;

            // For the KO locale the two affixes trade places, so the suffix special's name goes
            // before the base name and the prefix special's after it.
            if (Localization.LOCALE == "KO")
            {
                string temp = preffix;
                preffix = suffix;
                suffix = temp;
            }

            if (preffix != null)
            {
                res = Localization.LocalizedAffixName(preffix) + " " + res;
            }
            if (suffix != null)
            {
                res = res + " " + Localization.LocalizedAffixName(suffix);
            }
            return res;
        }
    }

    /// <summary>
    /// Copies BaseStats, then scales them for the current Level and the specials-derived Rarity; it
    /// has to run again whenever either changes.
    /// </summary>
    public void HACK_UpdateItemStats()
    {
        itemStats = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>(EquipmentData.BaseStats);
        ApplyBonusesToItemStats(itemStats, Level, Rarity);
    }
	
	
	private float getStatsLevelBonus()
	{
		ItemsDB.UpgradeSettings upgradeSettings = ItemsDB.GetUpgradeSettings(Level);
		return upgradeSettings != null ? upgradeSettings.StatsBonus : 1.0f;
	}

    #region Serialize
    /// <summary>
    /// Adds Level and a list of each special's id and Value to the base record; a null base result
    /// is returned as is. Dictionary.Add throws if the base already wrote either key.
    /// </summary>
    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> jsonObject = base.Serialize();
        if (jsonObject != null)
        {
            List<object> specialsList = new List<object>();
            for (int i = 0, n = Specials.Count; i < n; ++i)
            {
                specialsList.Add(Specials[i].Serialize());
            }

            jsonObject.Add(jsonLevelKeyString, Level);
            jsonObject.Add(jsonSpecialsKeyString, specialsList);
        }

        return jsonObject;
    }

    protected override bool Deserialize(Dictionary<string, object> source)
    {
        if (!base.Deserialize(source))
        {
            return false;
        }

        #region Level
        // Level and Specials are both required; a record missing either is rejected rather than
        // defaulted.
        if (!source.ContainsKey(jsonLevelKeyString))
        {
            Debug.LogError("Load EquipmentItem from json error: missed 'Level' key!");
            return false;
        }
        Level = Utility.jsonReadInt(source, jsonLevelKeyString, 0);
        #endregion

        #region Specials
        if (!source.ContainsKey(jsonSpecialsKeyString))
        {
            Debug.LogError("Load EquipmentItem from json error: missed 'Specials' key!");
            return false;
        }
        List<object> specialsList = source[jsonSpecialsKeyString] as List<object>;
        if (specialsList == null)
        {
            Debug.LogError("Load EquipmentItem from json error: specials list is invalid!");
            return false;
        }
        // Entries are rebuilt through the special factory, and any it returns null for are left
        // out of the list.
        foreach (var skillObject in specialsList)
        {
            Dictionary<string, object> specialJsonObject = skillObject as Dictionary<string, object>;
            if (specialJsonObject == null)
            {
                Debug.LogError("Load EquipmentItem from json error: specials list is invalid!");
            }

            BaseEquipmentItemSpecial special = BaseEquipmentItemSpecial.Deserialize(specialJsonObject);
            if (special != null)
            {
                this.Specials.Add(special);
            }
        }
        #endregion

        // Runs last because Rarity, and so the stat scaling, depends on the specials just loaded.
        HACK_UpdateItemStats();

        return true;
    }

    /// <summary>
    /// Rejects a failed load or an item whose type lacks the Upgradeable flag. The final as-cast
    /// also gives null if the item is not an EquipmentItem.
    /// </summary>
    public static EquipmentItem DeserializeEquipmentItem(ref Dictionary<string, object> source)
    {
        InventoryItem deserializedItem = InventoryItem.DeserializeItem(source);
        if (deserializedItem == null || (deserializedItem.Data.ItemType & InventoryItem.Type.Upgradeable) == 0)
        {
            Debug.LogError("Failed to deserialize or item is not equipment!");
            return null;
        }

        return deserializedItem as EquipmentItem;
    }
    #endregion




    /// <summary>
    /// Common raised by the sum of the specials' RarityPoints through enum arithmetic; e.g.
    /// specials worth 1 and 2 points give Common's value plus 3, and no specials give Common.
    /// </summary>
    public override ItemsDB.Rarity Rarity
    {
        get
        {
            ItemsDB.Rarity res = ItemsDB.Rarity.Common;
            foreach (var special in Specials)
            {
                res += special.Data.RarityPoints;
            }

            return res;
        }
    }
}


/// <summary>
/// Holds a special's config data and Value and builds its derived bonuses once, in the constructor.
/// Its combat and stat hooks do nothing unless a subclass overrides them.
/// </summary>
public abstract class BaseEquipmentItemSpecial
{
    const string jsonSpecialValueString = "Value";
    const string jsonSpecialIdString = "SpecialId";


    public ItemsDB.EquipmentSpecialData Data { get; private set; }

    public float Value { get; private set; }

    public abstract string DescriptionString();


    /// <summary>
    /// UpdateBonuses runs from here, before any derived constructor body; derived field
    /// initializers have already run, so subclasses can fill their collections there.
    /// </summary>
    protected BaseEquipmentItemSpecial(ItemsDB.EquipmentSpecialData data, float value)
    {
        Data = data;
        Value = value;
        UpdateBonuses();
    }

    protected abstract void UpdateBonuses();


    /// <summary>
    /// Chooses the subclass from the config's SpecialType; an unknown type is logged and yields
    /// null, which EquipmentItem.Deserialize drops.
    /// </summary>
    static BaseEquipmentItemSpecial ConstructSpecial(string specialId, float value)
    {
        ItemsDB.EquipmentSpecialData data = ItemsDB.GetSpecialData(specialId);
        switch (data.SpecialType)
        {
            case ItemsDB.EquipmentSpecialData.SpecialTypes.Stats:
                return new EquipmentItemSpecialStatModifier(data, value);
            case ItemsDB.EquipmentSpecialData.SpecialTypes.Stun:
                return new EquipmentItemSpecialStunChance(data, value);
            case ItemsDB.EquipmentSpecialData.SpecialTypes.Burning:
                return new EquipmentItemSpecialBurningChance(data, value);
            default:
                Debug.LogError("Unknown special type: " + data.SpecialType);
                return null;
        }
    }

    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> jsonObject = new Dictionary<string, object> { { jsonSpecialIdString, Data.SpecialId }, { jsonSpecialValueString, Value } };
        return jsonObject;
    }

    public static BaseEquipmentItemSpecial Deserialize(Dictionary<string, object> jsonObject)
    {
        string specialId = Utility.jsonReadString(jsonObject, jsonSpecialIdString, null);
        float value = Utility.jsonReadFloat(jsonObject, jsonSpecialValueString, 0.1f);

        return ConstructSpecial(specialId, value);
    }



    public virtual void ApplyStatsModifiers(ref Dictionary<StatsDB.StatId,StatsDB.StatModifier> targetStats)
    {
    }

    public virtual void OnDamageDealed(BaseUnitController owner, BaseUnitController receiver, BaseUnitController.DamageAttackType attackType)
    {
    }

    public virtual void OnAttackHit(BaseUnitController owner)
    {

    }
}

public class EquipmentItemSpecialStatModifier : BaseEquipmentItemSpecial
{
    Dictionary<StatsDB.StatId, StatsDB.StatModifier> CachedStatsModifiers = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();


	public EquipmentItemSpecialStatModifier(ItemsDB.EquipmentSpecialData data, float value)
        : base(data, value)
    {
    }

    /// <summary>
    /// Each bonus names a StatId by string, and Value is the factor for Mathf.Lerp between MinValue
    /// and MaxValue (clamped to [0,1]); e.g. min 5, max 15, Value 0.3 gives 8. Enum.Parse throws on
    /// an unknown name, and a repeated stat makes Dictionary.Add throw.
    /// </summary>
    protected override void UpdateBonuses()
    {
        foreach (var bonus in Data.Bonuses)
        {
            StatsDB.StatId statId = (StatsDB.StatId)System.Enum.Parse(typeof(StatsDB.StatId), bonus.ParameterName);
            float resultValue = Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value);
            // A Funtion of "Add" gives an additive modifier with neutral mul 1; any other value
            // gives a multiplier with add 0.
            bool isAdd = bonus.Funtion == "Add";

            CachedStatsModifiers.Add(statId, new StatsDB.StatModifier(isAdd ? resultValue : 0.0f, isAdd ? 1 : resultValue));
        }
    }

    public override string DescriptionString()
    {
        string res = string.Empty;
        foreach (var mod in CachedStatsModifiers)
        {
            string str = StatsDB.StatModifierDescription(mod.Key, mod.Value);
            if (!string.IsNullOrEmpty(str))
            {
                if (res.Length > 0)
                {
                    res += "\n";
                }

                res += str;
            }
        }

        return res;
    }

    /// <summary>
    /// Same merge rule as EquipmentItem.ApplyStatsModifiers, copying new entries so the cached
    /// modifiers are never changed by later merges.
    /// </summary>
    public override void ApplyStatsModifiers(ref Dictionary<StatsDB.StatId,StatsDB.StatModifier> targetStats)
    {
        foreach (var mod in CachedStatsModifiers)
        {
            if (!targetStats.ContainsKey(mod.Key))
            {
				targetStats.Add(mod.Key,new StatsDB.StatModifier(mod.Value.add,mod.Value.mul));
            }
            else
            {
                targetStats[mod.Key].mul *= mod.Value.mul;
                targetStats[mod.Key].add += mod.Value.add;
            }
        }

        base.ApplyStatsModifiers(ref targetStats);
    }
}

public class EquipmentItemSpecialStunChance: BaseEquipmentItemSpecial
{
    /// <summary>
    /// Both are set from Value in UpdateBonuses; a missing bonus leaves the value at 0.
    /// </summary>
    float StunChance;
    float StunDuration;

    public EquipmentItemSpecialStunChance(ItemsDB.EquipmentSpecialData data, float value)
        : base(data, value)
    {
    }


    /// <summary>
    /// Shown with at most one decimal, e.g. chance 0.125 gives "12.5" and duration 2 gives "2".
    /// </summary>
    public override string DescriptionString()
    {
        string chance = (StunChance * 100).ToString("0.#");
        string duration = StunDuration.ToString("0.#");

        return string.Format(Localization.LocalizedString("UI_STUN_SPECIAL_DESCRIPTION"), chance, duration);
    }

    protected override void UpdateBonuses()
    {
        StunChance = 0.0f;
        StunDuration = 0.0f;
        foreach (var bonus in Data.Bonuses)
        {
            if (bonus.ParameterName == "Chance")
            {
                StunChance = Mathf.Clamp01(Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value));
            }
            if (bonus.ParameterName == "Duration")
            {
                StunDuration = Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value);
            }
        }
    }

	/// <summary>
	/// Rolls only for attack types sharing a flag with RegularAttacks and for a receiver that is
	/// present, alive and not invulnerable. A roll below StunChance attaches a stun of
	/// StunDuration, so chance 0 never stuns.
	/// </summary>
	public override void OnDamageDealed(BaseUnitController owner, BaseUnitController receiver, BaseUnitController.DamageAttackType attackType)
    {
        if ((attackType & BaseUnitController.DamageAttackType.RegularAttacks) != 0 && receiver && !receiver.IsDead() && !receiver.isInvulnerable())
        {
            float chanceVal = UnityEngine.Random.Range(0.0f, 1.0f);
            if (chanceVal < StunChance)
            {
                receiver.StatusesContainer.AttachStatus(new StunStatus(StunDuration));
            }
        }
    }
}

public class EquipmentItemSpecialBurningChance : BaseEquipmentItemSpecial
{
    /// <summary>
    /// All five are set from config bonuses in UpdateBonuses; only ExplosionChance is reset there,
    /// and the rest keep their defaults when their bonus is missing.
    /// </summary>
    float ExplosionChance;
    float ExplosionRadius;
    int BurningTicksCount;
    float BurningTickDamage;
    float BurningTickDuration;


    public EquipmentItemSpecialBurningChance(ItemsDB.EquipmentSpecialData data, float value)
        : base(data, value)
    {
    }

    public override string DescriptionString()
    {
        string chance = (Mathf.Abs(Value) * 100).ToString("0.#");
        // Totals over all ticks, e.g. 3 ticks of 4 damage every 0.5 s show as "12" damage over
        // "1.5".
        string totalDamage = (BurningTickDamage * BurningTicksCount).ToString("0.#");
        string damageDuration = (BurningTickDuration * BurningTicksCount).ToString("0.#");

        return string.Format(Localization.LocalizedString("UI_BURN_SPECIAL_DESCRIPTION"), chance, totalDamage, damageDuration);
    }

    protected override void UpdateBonuses()
    {
        ExplosionChance = 0.0f;
        foreach (var bonus in Data.Bonuses)
        {
            float resultValue = Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value);
            switch (bonus.ParameterName)
            {
                case "Chance":
                    ExplosionChance = Mathf.Clamp01(resultValue);
                    break;
                case "Radius":
                    ExplosionRadius = Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value);
                    break;
                case "TicksCount":
                    // Floored and kept at least 1, e.g. 2.7 gives 2 and 0.4 gives 1.
                    BurningTicksCount = Mathf.Max(1, Mathf.FloorToInt(Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value)));
                    break;
                case "TickDamage":
                    BurningTickDamage = Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value);
                    break;
                case "TickDuration":
                    BurningTickDuration = Mathf.Max(0.03f, Mathf.Lerp(bonus.MinValue, bonus.MaxValue, Value));
                    break;
            }
        }
    }

    /// <summary>
    /// On a successful roll, every live, vulnerable enemy within ExplosionRadius of the owner gets
    /// a burning status. The explosion effect plays at the owner even if no enemy was in range.
    /// </summary>
    public override void OnAttackHit(BaseUnitController owner)
    {
        float eventValue = Random.value;
        if (eventValue < ExplosionChance)
        {
            Vector3 ownerPosition = owner.Position;
            foreach (var enemy in GameLoader.Game.AllEnemies)
            {
                if (enemy && !enemy.IsDead() && !enemy.isInvulnerable())
                {
                    // Squared distances are compared, which avoids a square root.
                    if ((ownerPosition - enemy.Position).sqrMagnitude <= ExplosionRadius * ExplosionRadius)
                    {
                        enemy.StatusesContainer.AttachStatus(new BurningEnemyStatus(enemy,owner,BaseUnitController.DamageType.Magic, BurningTickDuration, BurningTickDamage, BurningTicksCount));
                    }
                }
            }
            EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.BurningUnitExplosion, owner.Position);
        }
    }
}
