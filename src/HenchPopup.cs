/*
 * Lists the active hero's mutual friends as henchman cards, sorted so those off cooldown come
 * first. Friend profiles come from a per-hero cache that is refetched from the server when older
 * than thirty minutes or missing a mutual friend. The fetch callback rebuilds the cache and then
 * builds the list. Cards are stacked downward by a running offset, and each card's drag handlers
 * are wired to the scroll view.
 */
using UnityEngine;

using DB = StatsDB;


using System;
using System.Linq;
using System.Collections.Generic;

public class HenchPopup : MonoBehaviour
{
	public GameObject ItemsContainer;
	public GameObject ItemPrefab;
	public GameObject EmptyLabel;
	public float ItemMargin;

    public List<FriendCard> Cards;
	public UIScrollView ScrollView;
	private float Offset;

    public void Show()
    {
		gameObject.SetActive(true);
        Initialize();
    }

    private void UpdateHenchmans()
    {
		Connection.ConnectionManager.Instance.GetMates(new Connection.MatesContext(FriendsQueryDone));
    }

    private void Initialize()
    {
		EmptyLabel.SetActive(false);
		// Cards from a previous showing are destroyed before the list is rebuilt.
		if (Cards != null)
		{
			foreach (FriendCard card in Cards)
			{
				Destroy(card.gameObject);
			}
		}
		
		Cards = new List<FriendCard>();

		Offset = 0;

		// The cache age is measured with local time, while cooldowns below use server time.
		if ((DateTime.Now - PlayerInfo.ActiveHero.FriendCacheTime).TotalMinutes > 30)
		{
			UpdateHenchmans();
		}
		else
		{
			RefreshHenchmenList();
		}
    }

	private void RefreshHenchmenList()
	{
		var henchmen = new List<HenchmenListEntry>(PlayerInfo.ActiveHero.Friends.Count);
		foreach (var kvp in PlayerInfo.ActiveHero.Friends)
		{
			if (kvp.Value == FriendState.mutual)
			{
				// A single mutual friend without a cached profile aborts the build and refetches
				// everything. Profiles marked missing are skipped.
				if (PlayerInfo.ActiveHero.CachedFriendProfiles.ContainsKey(kvp.Key))
				{
					if ( !PlayerInfo.ActiveHero.CachedFriendProfiles[kvp.Key].missing )
					{
						henchmen.Add(new HenchmenListEntry()
						{
						    profile = PlayerInfo.ActiveHero.CachedFriendProfiles[kvp.Key],
						});
					}
				}
				else
				{
					UpdateHenchmans();
					return;
				}
			}
		}
		
		DateTime now = Connection.ConnectionManager.Instance.GetServerTime();
		foreach (var h in henchmen)
		{
			long surrogateId = Utility.MakeId(h.profile.player_id, h.profile.hero_guid);
			// A mate with no use record counts as a full cooldown ago, which gives CD 0.
			TimeSpan HenchmanUsedSpan = PlayerInfo.ActiveHero.MatesUsed.ContainsKey(surrogateId) ? now - PlayerInfo.ActiveHero.MatesUsed[surrogateId] : StatsDB.HenchmanCooldown;
			// CD is the remaining cooldown in seconds. Example: with a one-hour cooldown and a use
			// twenty minutes ago, CD is 2400.
			h.CD = StatsDB.HenchmanCooldown > HenchmanUsedSpan ? (int)(StatsDB.HenchmanCooldown - HenchmanUsedSpan).TotalSeconds : 0;
			// Combat points only matter for mates on cooldown, so available mates tie on CP and
			// are ordered by name.
			h.CP = h.CD > 0 ? h.profile.stats.CombatPoints : 0;
		}
		
		henchmen.Sort(
			delegate(HenchmenListEntry left, HenchmenListEntry right)
			{
				int cmp = left.CD.CompareTo(right.CD);
				if (cmp == 0) cmp = left.CP.CompareTo(right.CP);
				if (cmp == 0) cmp = left.profile.stats.HeroName.CompareTo(right.profile.stats.HeroName);
				if (cmp == 0) cmp = left.profile.player_id.CompareTo(right.profile.player_id);
				return cmp;
				
			}
		);
		
		foreach (var h in henchmen)
		{
			CreateFriendCard(h.profile);
		}
		
		ScrollView.ResetPosition();
		
		EmptyLabel.SetActive(Cards.Count == 0);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

    private void CreateFriendCard(FriendProfile profile)
    {
		var card = (GameObject)Instantiate(ItemPrefab);
        var scale = card.transform.localScale;
        card.transform.parent = ItemsContainer.transform;
        card.transform.localScale = scale;
        card.transform.localPosition = new Vector3(0, -Offset, 0);
        card.transform.localRotation = Quaternion.identity;
		// Each card is placed at -Offset, and then the offset grows by the card's height plus the
		// margin.
		Offset += card.GetComponent<UIWidget>().height + ItemMargin;

		var drags = card.GetComponentsInChildren<UIDragScrollView>(true);
		foreach(UIDragScrollView drag in drags)
		{
			drag.scrollView = ScrollView;
		}

        // Now add the card
		var friend = card.GetComponent<FriendCard>();
        friend.SetFriend<FriendCardHench>(profile);
        Cards.Add(friend);
    }

	private void FriendsQueryDone(Connection.ConnectionHandlerContext ctx)
	{
		// On failure the list stays empty and the empty label stays hidden.
		if( ctx.Success )
		{
			var context = (Connection.MatesContext)ctx;
			PlayerInfo.ActiveHero.FriendCacheTime = DateTime.Now;
			PlayerInfo.ActiveHero.CachedFriendProfiles = new Dictionary<long, FriendProfile>();
			foreach (var p in context.friends)
			{
				long sid = Utility.MakeId(p.player_id, p.hero_guid);
				PlayerInfo.ActiveHero.CachedFriendProfiles[sid] = p;
			}

			RefreshHenchmenList();
		}
	}

	private class HenchmenListEntry
	{
		public FriendProfile profile;
		public int CD;
		public int CP;
	}
}
