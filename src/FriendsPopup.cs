/*
 * Runs the friends panel. Show requests the friend list, and the reply picks a starting tab and
 * fills the view. Each tab switch or server reply rebuilds the cards from the shared friends list,
 * filtered by the currentList state mask. Add, remove and energy replies edit friends in place and
 * then redo the counters, and most of them also redo the cards. The selected profile drives the
 * info block and the action buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Connection;
using MainMenu.Inventory;

public class FriendsPopup : MainMenuPanelBase
{
    public GameObject ItemsContainer;
    public GameObject ItemPrefab;
    public float ItemMargin;

    public UIScrollBar ScrollBar;
    public UIScrollView ScrollView;

    public List<FriendCard> Cards;
    /// <summary>
    /// Distance down from the top where the next card goes; it is reset to zero whenever the list
    /// is rebuilt.
    /// </summary>
    private float Offset;

    // Data
    private List<FriendProfile> friends;
    /// <summary>
    /// State mask of the tab on show. A profile is listed when its state shares a bit with this
    /// mask, so the friends tab combines mutual and outcoming.
    /// </summary>
    private FriendState currentList;

    // Selector
    public UIToggle defaultBtn;
    public UIToggle recommendedBtn;
    public UIToggle incomingBtn;

    // Find
    public GameObject FindButton;

    // Popup
    public UILabel FriendsCounter;
    public UILabel GiftsCounter;

    // Actions stuff
    private FriendProfile current;

    public GameObject FriendButtons;
    public GameObject RecommendedButtons;
    public GameObject PendingButtons;

    // Display friend info

    public GameObject InfoBlock;
    public UILabel InfoName;
    public UILabel InfoNameShadow;
    public UILabel InfoClass;
    public UILabel InfoLevel;
    public UILabel InfoCP;
    public UILabel InfoLastSeen;
    public UILabel InfoPlayerId;

    public InventoryHeroSkeletonAnimation HeroAvatar;

    public FindFriendsPopup FindFriends;
    public FriendDetailsPopup Details;

    public override void Show()
    {
        ConnectionManager.Instance.LogEvent("Menu", "FriendsPopupShow", string.Empty, 0);
        base.Show();
        Initialize();
    }

    /// <summary>
    /// Orders by state enum value, then hero name, then player id, so profiles with the same state
    /// and name still get a fixed order.
    /// </summary>
    private int SortFriendsPredicate(FriendProfile left, FriendProfile right)
    {
       int result;

        result = left.state.CompareTo(right.state);
        if (result != 0)
            return result;

        result = left.stats.HeroName.CompareTo(right.stats.HeroName);
        if (result != 0)
            return result;

        return left.player_id.CompareTo(right.player_id);
    }

    private void FillFriends(bool resetScroll = true)
    {
        FriendButtons.SetActive(false);
        RecommendedButtons.SetActive(false);
        PendingButtons.SetActive(false);
        InfoBlock.SetActive(false);

        current = null;

        // Cards may be null before the first fill, so it is checked before the old cards are
        // destroyed.
        if (Cards != null)
        {
            foreach (var element in Cards)
            {
                Destroy(element.gameObject);
            }
        }

        Cards = new List<FriendCard>();
        Offset = 0;

        // Sorts a copy, so the order of friends itself is left untouched.
        List<FriendProfile> sortedFriends = new List<FriendProfile>(friends.Count);
        foreach (var friend in friends) { sortedFriends.Add(friend); }
        sortedFriends.Sort(SortFriendsPredicate);

        foreach (var element in sortedFriends)
        {
            if ((element.state & currentList) != 0)
            {
                CreateFriendCard(element);
            }
        }

        // Defaults to first selected card
        foreach (var element in Cards)
        {
            // Only the first card is selected, because the loop breaks after one pass. With no
            // cards nothing is selected and current stays null.
            element.GetComponent<UIToggle>().startsActive = true;
            OnSelected(element.Profile);
            break;
        }

        if (resetScroll)
            ScrollView.ResetPosition();
    }

    private void CreateFriendCard(FriendProfile profile)
    {
        GameObject element = Instantiate(ItemPrefab);
        // Setting transform.parent keeps the world scale, so the prefab's local scale is saved
        // first and put back under the container.
        Vector3 localScale = element.transform.localScale;

        element.transform.parent = ItemsContainer.transform;
        element.transform.localScale = localScale;
        element.transform.localPosition = new Vector3(0, -Offset, 0);
        element.transform.localRotation = Quaternion.identity;

        // Each card moves the next one down by its widget height plus ItemMargin: height 100 and
        // margin 10 place cards at 0, -110 and -220.
        Offset += (element.GetComponent<UIWidget>().height + ItemMargin);

        // Drag handlers on the card and its children, inactive ones included, are pointed at the
        // list's scroll view, so dragging a card scrolls the list.
        UIDragScrollView[] dragScroll = element.GetComponentsInChildren<UIDragScrollView>(true);

        foreach (var single in dragScroll)
        {
            single.scrollView = ScrollView;
        }

        FriendCard card = element.GetComponent<FriendCard>();
        card.SetFriend<FriendCardMain>(profile);

        Cards.Add(card);
    }

    private void FriendsQueryDone(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            // Tab choice on load is incoming requests first, then friends, then recommended. One
            // incoming request and three mutual friends opens the incoming tab.
            friends = (ctx as FriendsContext).friends;

            bool hasFriends = false;
            bool hasIncomingRequests = false;

            foreach (var element in friends)
            {
                if (element.state == FriendState.incoming) { hasIncomingRequests = true; }
                if (element.state == FriendState.mutual) { hasFriends = true; }
            }

            if (hasIncomingRequests)
            {
                currentList = FriendState.incoming;
                incomingBtn.value = true;
            }
            else if (hasFriends)
            {
                currentList = FriendState.mutual | FriendState.outcoming;
                defaultBtn.value = true;
            }
            else
            {
                currentList = FriendState.recommended;
                recommendedBtn.value = true;
            }

            UpdateCounters();
            FillFriends();
        }
    }

    public void UpdateCounters()
    {
        int unsentGifts = 0;
        int Friends = 0;

        int MaxSlots = PlayerInfo.ActiveHero.MaxFriends;
        
        int outcoming = 0;

        // Only mutual profiles count as friends and toward gifts, while outgoing requests use
        // slots but are not gifts. With 3 mutual (1 gifted), 2 outgoing and 20 slots, the counters
        // read 5/20 and 2/3.
        for (int i = 0; i < friends.Count; i++)
        {
            FriendProfile profile = friends[i];
            if (profile.state == FriendState.mutual)
            {
                Friends++;

                if (!profile.gifted)
                {
                    unsentGifts++;
                }

            } else if (profile.state == FriendState.outcoming)
            {
                outcoming++;
            }
        }

        FriendsCounter.text = string.Format("{0}/{1}", outcoming + Friends, MaxSlots);
        GiftsCounter.text = string.Format("{0}/{1}", unsentGifts, Friends);
    }

    public void ShowFindPopup()
    {
        // The hero avatar is hidden while a popup covers the panel and shown again when it closes.
        HeroAvatar.gameObject.SetActive(false);
        FindFriends.Show();
    }

    public void HideFindPopup()
    {
        HeroAvatar.gameObject.SetActive(true);
        FindFriends.Hide();
    }

    public void ShowDetailsPopup()
    {
        HeroAvatar.gameObject.SetActive(false);
        Details.Show(current);
    }

    public void HideDetailsPopup()
    {
        HeroAvatar.gameObject.SetActive(true);
        Details.Hide();
    }

    public void ShowList()
    {
        // UIToggle.current is the toggle whose change is being reported, so only the toggle turned
        // on rebuilds the list.
        if (UIToggle.current.value)
        {
            currentList = FriendState.mutual | FriendState.outcoming;
            FillFriends();
        }
    }

    public void ShowRecommended()
    {
        if (UIToggle.current.value)
        {
            currentList = FriendState.recommended;
            FillFriends();
        }
    }

    public void ShowPending()
    {
        if (UIToggle.current.value)
        {
            currentList = FriendState.incoming;
            FillFriends();
        }
    }

    private void Initialize()
    {
        // friends is set to an empty list before the request, so code that reads it before the
        // reply sees an empty list.
        friends = new List<FriendProfile>();
        ConnectionManager.Instance.Friends(new FriendsContext(FriendsQueryDone));
    }

    public void OnSelected(FriendProfile profile)
    {
        current = profile;

        FriendButtons.SetActive(false);
        RecommendedButtons.SetActive(false);
        PendingButtons.SetActive(false);
        // Exactly one action group is shown: friend actions for mutual or outgoing, pending
        // actions for incoming, and recommended actions for any other state.
        if (profile.state == FriendState.outcoming || profile.state == FriendState.mutual)
        {
            FriendButtons.SetActive(true);
        }
        else if (profile.state == FriendState.incoming)
        {
            PendingButtons.SetActive(true);
        }
        else
        {
            RecommendedButtons.SetActive(true);
        }

        InfoBlock.SetActive(true);

        InfoName.text = profile.stats.HeroName;
        InfoNameShadow.text = profile.stats.HeroName;
        InfoClass.text = CymeVik.Localization.GetHeroClassName(profile.stats.HeroId);
        InfoLevel.text = string.Format(CymeVik.Localization.LocalizedString("UI_CHAR_SELECT_HERO_LEVEL"), profile.stats.Level + 1);
        InfoCP.text = string.Format(CymeVik.Localization.LocalizedString("UI_FRIENDS_CP_INFO"), profile.stats.CombatPoints);

		// Last seen shows the whole days since the profile's seen time, measured by the server
		// clock: 2 days 20 hours shows 2.
		System.TimeSpan delta = ConnectionManager.Instance.GetServerTime() - profile.seen;
        InfoLastSeen.text = string.Format(CymeVik.Localization.LocalizedString("UI_FRIEND_LAST_SEEN"), delta.Days);

        InfoPlayerId.text = string.Format(CymeVik.Localization.LocalizedString("UI_PLAYER_ID"), profile.player_id);

        HeroAvatar.SetHeroModel(new NotUpdatableHerosStatsProvider(profile.stats));
    }

    public void OnEnergySendAll()
    {
        ConnectionManager.Instance.SendEnergyAll(new SendEnergyAllContext(FriendEnergySentAll));
    }

    public void OnRemove()
    {
        ConnectionManager.Instance.RemoveFriend(new RemoveFriendContext(current, FriendRemoved));
    }

    public void OnRemoveAll()
    {
        // Asks the server to remove every incoming request; on success ManyFriendsRemoved drops
        // them from the local list.
        ConnectionManager.Instance.RemoveManyFriends(new RemoveManyFriendsContext(FriendState.incoming, ManyFriendsRemoved));
    }

    /// <summary>
    /// A card calls this after a successful single energy send. It marks each matching profile as
    /// gifted and redoes the counters without rebuilding the cards.
    /// </summary>
    public void FriendEnergySent(FriendProfile profile)
    {
        // Find friend and update status
        for (int i = 0; i < friends.Count; i++)
        {
            FriendProfile f = friends[i];
            if (f.SameAs(profile))
            {
                f.gifted = true;
            }
        }

        UpdateCounters();
    }

    private void FriendEnergySentAll(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            // On success every mutual friend counts as gifted. Visible cards are updated in place
            // and lose their energy button instead of the list being rebuilt.
            for (int i = 0; i < friends.Count; i++)
            {
                FriendProfile f = friends[i];
                if (f.state == FriendState.mutual)
                    f.gifted = true;
            }

            foreach (var card in Cards)
            {
                if (card.Profile.state == FriendState.mutual)
                {
                    card.Profile.gifted = true;
                    card.EnergyButton.gameObject.SetActive(false);
                }
            }

            UpdateCounters();
        }
    }

    private void FriendRemoved(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            // Only the first matching profile is removed, and the list is rebuilt without
            // resetting the scroll.
            FriendProfile profile = (ctx as RemoveFriendContext).profile;
            for (int i = 0; i < friends.Count; i++)
            {
                FriendProfile f = friends[i];
                if (f.SameAs(profile))
                {
                    friends.RemoveAt(i);
                    break;
                }
            }

            UpdateCounters();
            FillFriends(false);
        }
    }

    private void ManyFriendsRemoved(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            var oldFriends = friends;
            friends = new List<FriendProfile>();

            for (int i = 0; i < oldFriends.Count; i++)
            {
                FriendProfile friend = oldFriends[i];

                if (friend.state != FriendState.incoming)
                {
                    friends.Add(friend);
                }
            }

            UpdateCounters();
            FillFriends();
        }
    }

    public void FriendAdded(FriendProfile profile)
    {
        // An existing matching profile is replaced rather than a second copy added. The new entry
        // goes to the end, which does not affect the view because FillFriends sorts a copy.
        for (int i = 0; i < friends.Count; i++)
        {
            FriendProfile f = friends[i];
            if (f.SameAs(profile))
            {
                friends.RemoveAt(i);
                break;
            }
        }

        friends.Add(profile);
        UpdateCounters();
        // The scroll resets only while the friends tab is showing; on other tabs the position is
        // kept.
        FillFriends(currentList == (FriendState.mutual | FriendState.outcoming));
    }

    public void ShowInfoPopup(string header, string message)
    {
        HeroAvatar.gameObject.SetActive(false);
        var ctx = new InfoPopUp.InfoPopUpContext(header, message, () => { HeroAvatar.gameObject.SetActive(true); });
        PopupWindowManager.Instance.InfoPopup.Show(ctx);
    }
}
