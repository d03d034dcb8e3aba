/*
 * Builds a friend entry from a JSON token. The id fields are required, and every other field is
 * optional and keeps its default when absent.
 */
using System;
using Newtonsoft.Json.Linq;
public class FriendProfile
{
	public int player_id;

	public int hero_guid;

	public bool missing;

	public string player_name;

	public FriendState state;

	public bool gifted;

	public HeroStats stats;

	public DateTime seen;

	public FriendProfile(JToken data)
	{
		player_id = data["player_id"].Value<int>();
		hero_guid = data["hero_guid"].Value<int>();
		// The flag is stored as the integer 1; when it is absent or has any other value, it is
		// false.
		missing = data["missing"] != null && data["missing"].Value<int>() == 1;
		gifted = data["gifted"] != null && data["gifted"].Value<int>() == 1;
		if (data["player_name"] != null)
		{
			player_name = data["player_name"].Value<string>();
		}
		if (data["state"] != null)
		{
			// FriendState.unknown is passed as the fallback.
			state = Utility.EnumFromString(data["state"].Value<string>(), FriendState.unknown);
		}
		if (data["seen"] != null)
		{
			seen = DateTime.Parse(data["seen"].Value<string>());
		}
		// Stats stay null for missing profiles.
		if (!missing)
		{
			stats = HeroStats.DeserializeHeroShort(data);
		}
	}

	/// <summary>
	/// Identity is the player and hero pair only. Other fields are ignored, and a null argument
	/// throws.
	/// </summary>
	public bool SameAs(FriendProfile other)
	{
		return player_id == other.player_id && hero_guid == other.hero_guid;
	}
}
