/*
 * Searches for other players by a typed query and lists the results as a vertical stack of cards.
 * OnFindFriends sends the trimmed query to the connection manager, FriendsQueryDone stores the
 * returned list, and FillFriends rebuilds the cards. CreateFriendCard places each card below the
 * previous one using the running Offset.
 */
using Connection;
using UnityEngine;
using System.Collections.Generic;
using Localization = CymeVik.Localization;

public class FindFriendsPopup : MonoBehaviour
{
    public GameObject ItemsContainer;
    public GameObject ItemPrefab;
    public float ItemMargin;
    public UIInput InputText;

    public List<FriendCard> Cards;

    /// <summary>
    /// Running downward distance for the next card. It is reset to zero on each rebuild.
    /// </summary>
    private float Offset;
    private List<FriendProfile> friends;
    public UIScrollView ScrollView;

    public void Show()
    {
        gameObject.SetActive(true);

        InputText.isSelected = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void FillFriends(bool resetScroll = true)
    {
        if (Cards != null)
        {
            foreach (var card in Cards)
            {
                Destroy(card.gameObject);
            }
        }

        Cards = new List<FriendCard>();
        Offset = 0;

        foreach (var friend in friends)
        {
            // Mask 5 is binary 101, so a friend gets a card only when its state has neither the
            // lowest bit nor the third bit set.
            if ((5 & (int)friend.state) == 0)
                CreateFriendCard(friend);
        }

        if (resetScroll)
        {
            ScrollView.ResetPosition();
        }
    }

    private void CreateFriendCard(FriendProfile profile)
    {
        var item = Instantiate(ItemPrefab);
        var scale = item.transform.localScale;
        // Reparenting keeps the world scale, so the prefab's own local scale is saved first and
        // restored afterwards.
        item.transform.parent = ItemsContainer.transform;
        item.transform.localScale = scale;
        item.transform.localPosition = new Vector3(0, -Offset, 0);
        item.transform.localRotation = Quaternion.identity;
        // With a card height of 100 and a margin of 10, cards land at y 0, -110 and -220.
        Offset += item.GetComponent<UIWidget>().height + ItemMargin;

        // Points every drag handler, inactive ones included, at this list's scroll view so that
        // dragging on a card scrolls the list.
        UIDragScrollView[] drags = item.GetComponentsInChildren<UIDragScrollView>(true);
        foreach(UIDragScrollView drag in drags)
        {
            drag.scrollView = ScrollView;
        }

        var card = item.GetComponent<FriendCard>();

        card.SetFriend<FriendCardFind>(profile);

        Cards.Add(card);
    }

    public void OnFindFriends()
    {
        string query = InputText.value.Trim();

        // A blank or whitespace-only query sends no request.
        if (query.Length > 0)
        {
            ConnectionManager.Instance.FindFriends(
                new FindFriendsContext(query, FriendsQueryDone));
        }
    }

    private void FriendsQueryDone(ConnectionHandlerContext ctx)
    {
        // On failure the previous cards stay as they are.
        if (ctx.Success)
        {
            friends = (ctx as FindFriendsContext).friends;
            FillFriends();
        }
    }
}
