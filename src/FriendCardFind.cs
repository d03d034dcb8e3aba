/*
 * Gives a card found through search an add-friend action. Start hides the add button for profiles
 * that are already mutual or have an outgoing request. The button sends an add request, and a
 * successful reply updates the profile's state, hides the button and tells the friends popup.
 */
using UnityEngine;
using Connection;

public class FriendCardFind : MonoBehaviour
{
    private FriendCard Card;

    protected void Start()
    {
        Card = GetComponent<FriendCard>();
        Card.AddButton.gameObject.SetActive(Card.Profile.state != FriendState.mutual && Card.Profile.state != FriendState.outcoming);
        EventDelegate.Add(Card.AddButton.onClick, OnAddButton);
    }

    public void OnAddButton()
    {
        // Marks the card's toggle as selected before the request goes out.
        GetComponent<UIToggle>().value = true;
        ConnectionManager.Instance.AddFriend(new AddFriendContext(Card.Profile, FriendAdded));
    }

    private void FriendAdded(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            // Adding someone who already sent a request makes the friendship mutual; any other
            // state becomes an outgoing request.
            if (Card.Profile.state == FriendState.incoming)
            {
                Card.Profile.state = FriendState.mutual;
            }
            else
            {
                Card.Profile.state = FriendState.outcoming;
            }

            Card.AddButton.gameObject.SetActive(false);

            FriendsPopup popup = NavigationPanel.Instance.Friends;
            popup.FriendAdded(Card.Profile);
        }
        else
        {
            // Only the friend-slot and invitation-limit errors get a message; any other failure
            // leaves the card as it was and shows nothing.
            if (ctx.ErrorCode == ErrorCode.NotEnoughFriendSlots)
            {
                InfoPopUp.InfoPopUpContext iCtx = new InfoPopUp.InfoPopUpContext(
                    CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                    CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_FRIEND_SLOTS"),
                    null);
                PopupWindowManager.Instance.InfoPopup.Show(iCtx);
            }
            else if (ctx.ErrorCode == ErrorCode.HeroHasTooManyInvitions)
            {
                InfoPopUp.InfoPopUpContext iCtx = new InfoPopUp.InfoPopUpContext(
                    CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                    CymeVik.Localization.LocalizedString("UI_HERO_HAS_TOO_MANY_INVITIONS"),
                    null);
                PopupWindowManager.Instance.InfoPopup.Show(iCtx);
            }
        }
    }
}
