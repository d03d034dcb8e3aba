/*
 * Renders one mail entry in the mail list: sender, message, a live expiry countdown and, while the
 * mail is claimable, its reward slot with a Claim button in place of Delete. SetMail fills the
 * static labels and runs Update once, so the card is complete before its first frame, and Unity
 * then calls Update every frame to keep the countdown and buttons current. Claim and delete go to
 * ConnectionManager with a callback. A successful delete rebuilds the whole MailPopup list, which
 * destroys this card. A successful claim only sets the consumed flag, which the next Update turns
 * into the Delete state.
 */
using CymeVik;
using Connection;
using MainMenu.ItemsEnumerable;
using System;
using UnityEngine;

public class MailCard : MonoBehaviour
{
    MailData mail;
    
    public GameObject ClaimButton;
    public GameObject DeleteButton;
    
    public UILabel SenderName;
    public UILabel ExpireTime;
    public UILabel Message;
    public UILabel SenderId;

    
    public RewardInfoSlot MailItem;

    /// <summary>
    /// Guards the reward slot so it is initialized once per SetMail and not rebuilt on every frame;
    /// SetMail clears it so a new mail gets a fresh slot.
    /// </summary>
    bool ItemInitialized;

    public void SetMail(MailData m)
    {
        ItemInitialized = false;
        mail = m;
        SenderName.text = mail.sender_hero_name;
        Message.text = mail.localized;
        if(mail.sender != null)
        {
            SenderName.text = mail.sender.hero_name;
            SenderId.text = String.Format(Localization.LocalizedString("UI_PLAYER_ID"), mail.sender.player_id);
        }
        else
        {
            SenderName.text = Localization.LocalizedString("UI_MAIL_SYSTEM_SENDER");
            SenderId.gameObject.SetActive(false);
        }
        // Called directly so the expiry text and buttons are right immediately, not only from the
        // next frame.
        Update();
    }

    void Update()
    {
        bool expired = false;
        // A default DateTime means the mail has no expiry, so the label is blanked and the mail
        // never counts as expired.
        if (mail.expires != default(DateTime))
        {
            var delta = mail.expires - Connection.ConnectionManager.Instance.GetServerTime();
            expired = delta.TotalSeconds < 0;

            // Three formats: a negative delta shows the expired text; more than one hour passes
            // Days and Hours (3 days 5 hours gives 3 and 5); one hour or less passes Minutes and
            // Seconds (50 min 20 s gives 50 and 20).
            if(expired)
                ExpireTime.text = Localization.LocalizedString("UI_MAIL_POPUP_EXPIRED");
            else if (delta.TotalHours > 1)
                ExpireTime.text = String.Format(Localization.LocalizedString("UI_MAIL_POPUP_EXPIRES_IN"), delta.Days, delta.Hours);
            else
                ExpireTime.text = String.Format(Localization.LocalizedString("UI_MAIL_POPUP_EXPIRES_IN_2"), delta.Minutes, delta.Seconds);
        }
        else
        {
            ExpireTime.text = string.Empty;
        }
        // The reward shows only for unexpired, unconsumed mail that carries an item; every other
        // case offers only Delete.
        if (!expired && mail.item != null && !mail.consumed)
        {
            MailItem.gameObject.SetActive(true);
            if(!ItemInitialized)
            {
                MailItem.Init(new RewardInfoSlotAdapter(mail.item), 0);
                ItemInitialized = true;
            }
            ClaimButton.SetActive(true);
            DeleteButton.SetActive(false);
        }
        else
        {
            MailItem.gameObject.SetActive(false);
            ClaimButton.SetActive(false);
            DeleteButton.SetActive(true);
        }
    }

    public void OpenDetails()
    {
        MailPopup popup = NavigationPanel.Instance.Mail;
        popup.Details.Show(mail);
    }

    public void DeleteMail()
    {
        ConnectionManager.Instance.DeleteMail(new DeleteMailContext(mail.mail_id, MailDeleted));
    }

    public void ClaimMail()
    {
        ConnectionManager.Instance.ClaimMail(new ClaimMailContext(mail.mail_id, MailClaimed));
    }



    void MailDeleted(ConnectionHandlerContext ctx)
    {
        if(ctx.Success)
        {
            MailPopup popup = NavigationPanel.Instance.Mail;
            // Rebuilds the list without resetting the scroll, so the view stays near the removed
            // card.
            popup.Initialize(false);
        }
    }

    void MailClaimed(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            // No redraw is needed here: the next per-frame Update sees consumed and swaps Claim
            // for Delete.
            mail.consumed = true;
        }
    }
}
