/*
 * Full-screen view of a single mail, opened from a MailCard, with the same sender, expiry and
 * claim or delete logic as the card. Show fills the labels, runs Update once and only then
 * activates the object, so it never appears half-filled. While it is active, Unity calls Update
 * every frame to refresh the countdown and buttons. A successful delete hides the popup and
 * rebuilds the MailPopup list. A successful claim only marks the mail consumed, and the next
 * Update switches the buttons.
 */
using CymeVik;
using Connection;
using MainMenu.ItemsEnumerable;
using System;
using UnityEngine;

public class MailDetailsPopup : MonoBehaviour
{
    MailData mail;

    public GameObject ClaimButton;
    public GameObject DeleteButton;

    public UILabel SenderName;
    public UILabel ExpireTime;
    public UILabel Message;
    public UILabel SenderId;

    public RewardInfoSlot MailItem;

    public void Show(MailData m)
    {
        mail = m;
        Message.text = mail.localized;
        if (mail.sender != null)
        {
            SenderName.text = mail.sender.hero_name;
            SenderId.text = String.Format(Localization.LocalizedString("UI_PLAYER_ID"), mail.sender.player_id);
            // Re-enabled explicitly because an earlier system mail shown in this same popup may
            // have hidden it.
            SenderId.gameObject.SetActive(true);
        }
        else
        {
            SenderName.text = Localization.LocalizedString("UI_MAIL_SYSTEM_SENDER");
            SenderId.gameObject.SetActive(false);
        }
        Update();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        bool expired = false;
        // A default DateTime marks a mail with no expiry: the label is cleared and the mail is
        // never treated as expired.
        if (mail.expires != default(DateTime))
        {
            var delta = mail.expires - Connection.ConnectionManager.Instance.GetServerTime();
            expired = delta.TotalSeconds < 0;

            // Past expiry shows the expired text; more than one hour left passes Days and Hours;
            // one hour or less passes Minutes and Seconds, for example 45 and 10.
            if (expired)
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
        if (!expired && mail.item != null && !mail.consumed)
        {
            MailItem.gameObject.SetActive(true);
            // Unlike MailCard, the slot is initialized again on every call, with a new adapter
            // around the current mail's item each time.
            MailItem.Init(new RewardInfoSlotAdapter(mail.item), 0);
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
        if (ctx.Success)
        {
            // Hides first, then rebuilds the list with the scroll kept, which also replaces the
            // card that opened this popup.
            Hide();
            MailPopup popup = NavigationPanel.Instance.Mail;
            popup.Initialize(false);
        }
    }

    void MailClaimed(ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            // The button swap happens on the next per-frame Update, which now sees the mail as
            // consumed.
            mail.consumed = true;
        }
    }
}
