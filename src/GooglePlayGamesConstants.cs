/// <summary>
/// Holds 99 string constants, 90 prefixed achievement_ and 9 prefixed event_, each valued as its
/// own name upper-cased with _ID appended. Because they are const, using code embeds the values
/// when it is compiled, so changing a value requires recompiling those users. Forty-eight of the
/// achievements form twelve series of four: six creature names, each with a hunter and a
/// thunderstorm variant, each in tiers i, ii, iii and m.
/// </summary>
public static class GooglePlayGamesConstants
{

	/// <summary>
	/// Worked example of the naming rule: achievement_young_blacksmith yields
	/// ACHIEVEMENT_YOUNG_BLACKSMITH_ID, and since the names are distinct no two values collide.
	/// </summary>
	public const string achievement_young_blacksmith = "ACHIEVEMENT_YOUNG_BLACKSMITH_ID";

	/// <summary>
	/// Series members are not kept together: goblin thunderstorm has tier i here and m two entries
	/// below, while ii and iii sit near the end of the class.
	/// </summary>
	public const string achievement_goblin_thunderstorm_i = "ACHIEVEMENT_GOBLIN_THUNDERSTORM_I_ID";

	/// <summary>
	/// First event constant; seven of the nine events end in purchased and the other two in
	/// started.
	/// </summary>
	public const string event_crystallspurchased = "EVENT_CRYSTALLSPURCHASED_ID";

	public const string achievement_goblin_thunderstorm_m = "ACHIEVEMENT_GOBLIN_THUNDERSTORM_M_ID";

	public const string achievement_tricky_deal = "ACHIEVEMENT_TRICKY_DEAL_ID";

	/// <summary>
	/// Yeti hunter first appears at tier ii, with i, m and iii declared later, so declaration order
	/// is not tier order.
	/// </summary>
	public const string achievement_yeti_hunter_ii = "ACHIEVEMENT_YETI_HUNTER_II_ID";

	public const string event_goldhandfulpurchased = "EVENT_GOLDHANDFULPURCHASED_ID";

	public const string achievement_elite_blacksmith = "ACHIEVEMENT_ELITE_BLACKSMITH_ID";

	/// <summary>
	/// Troll thunderstorm is declared from iii, then ii, with i and m much further down.
	/// </summary>
	public const string achievement_troll_thunderstorm_iii = "ACHIEVEMENT_TROLL_THUNDERSTORM_III_ID";

	public const string achievement_yeti_thunderstorm_i = "ACHIEVEMENT_YETI_THUNDERSTORM_I_ID";

	public const string achievement_golem_hunter_iii = "ACHIEVEMENT_GOLEM_HUNTER_III_ID";

	public const string achievement_yeti_thunderstorm_m = "ACHIEVEMENT_YETI_THUNDERSTORM_M_ID";

	public const string achievement_laboratory_assistance = "ACHIEVEMENT_LABORATORY_ASSISTANCE_ID";

	public const string achievement_troll_thunderstorm_ii = "ACHIEVEMENT_TROLL_THUNDERSTORM_II_ID";

	/// <summary>
	/// Sludge hunter begins at tier m; across all twelve series the tier suffix is one of i, ii,
	/// iii or m.
	/// </summary>
	public const string achievement_sludge_hunter_m = "ACHIEVEMENT_SLUDGE_HUNTER_M_ID";

	public const string achievement_voodoo_thunderstorm_m = "ACHIEVEMENT_VOODOO_THUNDERSTORM_M_ID";

	/// <summary>
	/// Six purchase events begin with gold: this plain one plus the handful, purse, bag, box and
	/// chest variants placed elsewhere in the list.
	/// </summary>
	public const string event_goldpurchased = "EVENT_GOLDPURCHASED_ID";

	public const string achievement_forge_master = "ACHIEVEMENT_FORGE_MASTER_ID";

	public const string achievement_goblin_hunter_ii = "ACHIEVEMENT_GOBLIN_HUNTER_II_ID";

	public const string achievement_nice_collection = "ACHIEVEMENT_NICE_COLLECTION_ID";

	public const string achievement_chills_and_fever = "ACHIEVEMENT_CHILLS_AND_FEVER_ID";

	public const string event_goldpursepurchased = "EVENT_GOLDPURSEPURCHASED_ID";

	public const string achievement_icy_madness = "ACHIEVEMENT_ICY_MADNESS_ID";

	public const string achievement_sludge_thunderstorm_ii = "ACHIEVEMENT_SLUDGE_THUNDERSTORM_II_ID";

	/// <summary>
	/// Standalone achievements like this belong to no series, and the value repeats the long name
	/// in full.
	/// </summary>
	public const string achievement_on_the_way_to_the_philosophers_stone = "ACHIEVEMENT_ON_THE_WAY_TO_THE_PHILOSOPHERS_STONE_ID";

	public const string achievement_crystalheart = "ACHIEVEMENT_CRYSTALHEART_ID";

	public const string event_goldbagpurchased = "EVENT_GOLDBAGPURCHASED_ID";

	public const string achievement_epic_hero = "ACHIEVEMENT_EPIC_HERO_ID";

	public const string achievement_sludge_hunter_iii = "ACHIEVEMENT_SLUDGE_HUNTER_III_ID";

	public const string achievement_sludge_hunter_i = "ACHIEVEMENT_SLUDGE_HUNTER_I_ID";

	public const string achievement_for_the_sake_of_ecology = "ACHIEVEMENT_FOR_THE_SAKE_OF_ECOLOGY_ID";

	public const string achievement_sludge_thunderstorm_iii = "ACHIEVEMENT_SLUDGE_THUNDERSTORM_III_ID";

	public const string achievement_yeti_hunter_i = "ACHIEVEMENT_YETI_HUNTER_I_ID";

	public const string achievement_voodoo_hunter_i = "ACHIEVEMENT_VOODOO_HUNTER_I_ID";

	public const string achievement_sludge_thunderstorm_i = "ACHIEVEMENT_SLUDGE_THUNDERSTORM_I_ID";

	public const string achievement_yeti_hunter_m = "ACHIEVEMENT_YETI_HUNTER_M_ID";

	public const string achievement_voodoo_hunter_m = "ACHIEVEMENT_VOODOO_HUNTER_M_ID";

	public const string achievement_sludge_thunderstorm_m = "ACHIEVEMENT_SLUDGE_THUNDERSTORM_M_ID";

	public const string achievement_golems_envy = "ACHIEVEMENT_GOLEMS_ENVY_ID";

	public const string achievement_goblin_hunter_iii = "ACHIEVEMENT_GOBLIN_HUNTER_III_ID";

	public const string achievement_master_of_smithing = "ACHIEVEMENT_MASTER_OF_SMITHING_ID";

	public const string achievement_legendary_hero = "ACHIEVEMENT_LEGENDARY_HERO_ID";

	public const string achievement_brutal_looking = "ACHIEVEMENT_BRUTAL_LOOKING_ID";

	public const string achievement_yeti_hunter_iii = "ACHIEVEMENT_YETI_HUNTER_III_ID";

	public const string achievement_hidden_lab = "ACHIEVEMENT_HIDDEN_LAB_ID";

	public const string achievement_mystery_of_alchemist = "ACHIEVEMENT_MYSTERY_OF_ALCHEMIST_ID";

	public const string achievement_working_hard = "ACHIEVEMENT_WORKING_HARD_ID";

	public const string event_goldboxpurchased = "EVENT_GOLDBOXPURCHASED_ID";

	public const string achievement_golem_thunderstorm_iii = "ACHIEVEMENT_GOLEM_THUNDERSTORM_III_ID";

	/// <summary>
	/// The double underscore in the name is carried into the value unchanged.
	/// </summary>
	public const string achievement_everything_hurts__nothing_works = "ACHIEVEMENT_EVERYTHING_HURTS__NOTHING_WORKS_ID";

	public const string achievement_worstfirst = "ACHIEVEMENT_WORSTFIRST_ID";

	/// <summary>
	/// Values reproduce the names' spellings exactly, so string comparisons must use tresh and
	/// worstfirst as written.
	/// </summary>
	public const string achievement_treasures_in_tresh = "ACHIEVEMENT_TREASURES_IN_TRESH_ID";

	public const string achievement_sir_collector = "ACHIEVEMENT_SIR_COLLECTOR_ID";

	public const string achievement_sludge_hunter_ii = "ACHIEVEMENT_SLUDGE_HUNTER_II_ID";

	public const string achievement_good_looking = "ACHIEVEMENT_GOOD_LOOKING_ID";

	public const string achievement_magpie = "ACHIEVEMENT_MAGPIE_ID";

	public const string achievement_troll_thunderstorm_i = "ACHIEVEMENT_TROLL_THUNDERSTORM_I_ID";

	public const string achievement_troll_hunter_i = "ACHIEVEMENT_TROLL_HUNTER_I_ID";

	public const string achievement_troll_thunderstorm_m = "ACHIEVEMENT_TROLL_THUNDERSTORM_M_ID";

	public const string achievement_troll_hunter_m = "ACHIEVEMENT_TROLL_HUNTER_M_ID";

	public const string achievement_yeti_thunderstorm_iii = "ACHIEVEMENT_YETI_THUNDERSTORM_III_ID";

	public const string achievement_troll_hunter_iii = "ACHIEVEMENT_TROLL_HUNTER_III_ID";

	/// <summary>
	/// Together with missionostarted these are the two event constants not ending in purchased.
	/// </summary>
	public const string event_tutorialstarted = "EVENT_TUTORIALSTARTED_ID";

	public const string achievement_the_invincible = "ACHIEVEMENT_THE_INVINCIBLE_ID";

	public const string achievement_hammer_of_gods = "ACHIEVEMENT_HAMMER_OF_GODS_ID";

	public const string achievement_golem_hunter_m = "ACHIEVEMENT_GOLEM_HUNTER_M_ID";

	/// <summary>
	/// The value keeps MISSIONO exactly as spelled in the name.
	/// </summary>
	public const string event_missionostarted = "EVENT_MISSIONOSTARTED_ID";

	public const string achievement_potion_shower = "ACHIEVEMENT_POTION_SHOWER_ID";

	public const string achievement_golem_hunter_i = "ACHIEVEMENT_GOLEM_HUNTER_I_ID";

	public const string achievement_melt_it = "ACHIEVEMENT_MELT_IT_ID";

	public const string achievement_journeyman = "ACHIEVEMENT_JOURNEYMAN_ID";

	public const string achievement_troll_hunter_ii = "ACHIEVEMENT_TROLL_HUNTER_II_ID";

	public const string achievement_voodoo_thunderstorm_ii = "ACHIEVEMENT_VOODOO_THUNDERSTORM_II_ID";

	public const string achievement_voodoo_thunderstorm_iii = "ACHIEVEMENT_VOODOO_THUNDERSTORM_III_ID";

	public const string achievement_scrap = "ACHIEVEMENT_SCRAP_ID";

	public const string achievement_rarity_hunter = "ACHIEVEMENT_RARITY_HUNTER_ID";

	public const string achievement_warmachine = "ACHIEVEMENT_WARMACHINE_ID";

	public const string achievement_experiment = "ACHIEVEMENT_EXPERIMENT_ID";

	public const string achievement_savior = "ACHIEVEMENT_SAVIOR_ID";

	public const string achievement_golem_hunter_ii = "ACHIEVEMENT_GOLEM_HUNTER_II_ID";

	public const string achievement_goblin_hunter_i = "ACHIEVEMENT_GOBLIN_HUNTER_I_ID";

	public const string event_goldchestpurchased = "EVENT_GOLDCHESTPURCHASED_ID";

	public const string achievement_yeti_thunderstorm_ii = "ACHIEVEMENT_YETI_THUNDERSTORM_II_ID";

	public const string achievement_goblin_hunter_m = "ACHIEVEMENT_GOBLIN_HUNTER_M_ID";

	public const string achievement_lucky = "ACHIEVEMENT_LUCKY_ID";

	public const string achievement_rustler = "ACHIEVEMENT_RUSTLER_ID";

	public const string achievement_concordos_supervision = "ACHIEVEMENT_CONCORDOS_SUPERVISION_ID";

	public const string achievement_golems_broker = "ACHIEVEMENT_GOLEMS_BROKER_ID";

	public const string achievement_goblin_thunderstorm_ii = "ACHIEVEMENT_GOBLIN_THUNDERSTORM_II_ID";

	public const string achievement_golem_thunderstorm_i = "ACHIEVEMENT_GOLEM_THUNDERSTORM_I_ID";

	public const string achievement_golem_thunderstorm_m = "ACHIEVEMENT_GOLEM_THUNDERSTORM_M_ID";

	public const string achievement_golem_thunderstorm_ii = "ACHIEVEMENT_GOLEM_THUNDERSTORM_II_ID";

	public const string achievement_rare_find = "ACHIEVEMENT_RARE_FIND_ID";

	public const string achievement_strong_immunity = "ACHIEVEMENT_STRONG_IMMUNITY_ID";

	public const string achievement_voodoo_hunter_iii = "ACHIEVEMENT_VOODOO_HUNTER_III_ID";

	public const string achievement_voodoo_thunderstorm_i = "ACHIEVEMENT_VOODOO_THUNDERSTORM_I_ID";

	public const string achievement_lost_caravan = "ACHIEVEMENT_LOST_CARAVAN_ID";

	public const string achievement_voodoo_hunter_ii = "ACHIEVEMENT_VOODOO_HUNTER_II_ID";

	/// <summary>
	/// Last member, closing the goblin thunderstorm series whose i, m and ii tiers appear earlier.
	/// </summary>
	public const string achievement_goblin_thunderstorm_iii = "ACHIEVEMENT_GOBLIN_THUNDERSTORM_III_ID";

}
