/*
 * Drives a card in the main friends list. It wires the card's toggle, add and energy buttons and
 * keeps its buttons and icons in line with the profile's state and gifted flag. It reports
 * selections, additions and sent energy to the friends popup, so the popup's list and counters
 * follow.
 */
using UnityEngine;
using Connection;

public class FriendCardMain : MonoBehaviour
{
    private FriendCard Card;

    protected virtual void Start()
    {
        Card = GetComponent<FriendCard>();
        // Enabling the toggle lets the card be selected, and Toggled forwards each selection to
        // the popup.
        GetComponent<UIToggle>().enabled = true;

        EventDelegate.Add(GetComponent<UIToggle>().onChange, Toggled);
        EventDelegate.Add(Card.AddButton.onClick, OnAddButton);
        EventDelegate.Add(Card.EnergyButton.onClick, OnEnergyButton);

        UpdateState();
    }

    private void UpdateState()
    {
        // Energy can be sent only to mutual friends not yet gifted, and the gift icon shows for
        // mutual friends already gifted. The not-accepted icon marks outgoing requests.
        Card.AddButton.gameObject.SetActive(Card.Profile.state != FriendState.mutual && Card.Profile.state != FriendState.outcoming);
        Card.EnergyButton.gameObject.SetActive(!Card.Profile.gifted && Card.Profile.state == FriendState.mutual);
        Card.Selected.SetActive(true);
        Card.GiftSentIcon.SetActive(Card.Profile.gifted && Card.Profile.state == FriendState.mutual);
        Card.FriendNotAcceptedIcon.SetActive(Card.Profile.state == FriendState.outcoming);
    }

    public void Toggled()
    {
        // onChange fires on both selection and deselection, so only a card that becomes selected
        // updates the popup.
        if (UIToggle.current.value)
        {
            FriendsPopup popup = NavigationPanel.Instance.Friends;
            popup.OnSelected(Card.Profile);
        }
    }

    public void OnAddButton()
    {
        GetComponent<UIToggle>().value = true;
        ConnectionManager.Instance.AddFriend(new AddFriendContext(Card.Profile, FriendAdded));
    }

    private void FriendAdded(ConnectionHandlerContext ctx)
    {
        FriendsPopup popup = NavigationPanel.Instance.Friends;

        if (ctx.Success)
        {
            // Accepting an incoming request makes the friendship mutual; otherwise the request
            // becomes outgoing.
            if (Card.Profile.state == FriendState.incoming)
            {
                Card.Profile.state = FriendState.mutual;
            }
            else
            {
                Card.Profile.state = FriendState.outcoming;
            }

            Card.AddButton.gameObject.SetActive(false);

            popup.FriendAdded(Card.Profile);
        }
        else
        {
            // Errors go through the popup, which hides the hero avatar while the message is open.
            // Other failure codes show nothing.
            if (ctx.ErrorCode == ErrorCode.NotEnoughFriendSlots)
            {
                popup.ShowInfoPopup(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                    CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_FRIEND_SLOTS"));
            }
            else if (ctx.ErrorCode == ErrorCode.HeroHasTooManyInvitions)
            {
                popup.ShowInfoPopup(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                    CymeVik.Localization.LocalizedString("UI_HERO_HAS_TOO_MANY_INVITIONS"));
            }
        }
    }

    public void OnEnergyButton()
    {
        GetComponent<UIToggle>().value = true;
        ConnectionManager.Instance.SendEnergy(new SendEnergyContext(Card.Profile, FriendEnergySent));
    }

    private void FriendEnergySent(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            FriendsPopup popup = NavigationPanel.Instance.Friends;
            popup.FriendEnergySent(Card.Profile);

            UpdateState();
        }
    }
}
