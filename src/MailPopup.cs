/*
 * Builds the scrolling mail list from the active hero's mail and the player's account mail, newest
 * first, one MailCard per mail. Initialize destroys any existing cards and lays new ones out top
 * to bottom, adding each card's height plus ItemMargin to a running Offset. It is called on Show
 * and again by the cards and the details popup after a delete, with the scroll position kept.
 * HasNewMail reports whether any mail in the two collections is still unconsumed, and Hide asks
 * the navigation panel to refresh its indicators.
 */
using Connection;
using MainMenu.ItemsEnumerable;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MailPopup : MainMenuPanelBase
{
    public GameObject ItemsContainer;
    public GameObject ItemPrefab;
    public float ItemMargin;
    public UIScrollBar ScrollBar;
    public UIScrollView ScrollView;
    public List<GameObject> Cards;
    private float Offset;

    public UILabel MailCount;
    public MailDetailsPopup Details;
    
    public override void Show()
    {
        ConnectionManager.Instance.LogEvent("Menu", "MailPopupShow", string.Empty, 0);
        base.Show();
        Initialize();
    }

    public void Initialize(bool ResetScroll = true)
    {
        // clear cards
        if (Cards != null)
        {
            foreach (GameObject card in Cards)
            {
                // Old cards are destroyed before the list is replaced so a rebuild never leaves
                // stale cards behind.
                Destroy(card);
            }
        }

        Cards = new List<GameObject>();
        // Offset is the distance already used from the container's top; it restarts at zero so the
        // first card sits at y = 0.
        Offset = 0;
        List<MailData> mails = new List<MailData>();
        mails.AddRange(PlayerInfo.ActiveHero.Mail.Values);
        mails.AddRange(PlayerInfo.Instance.Mail.Values);
        // Hero mail and account mail are merged into one list, then sorted by creation time,
        // newest first.
        mails = mails.OrderByDescending(m => m.created).ToList();
        foreach (MailData mail in mails)
        {
            CreateMailCard(mail);
        }

        // The count covers every listed mail, claimed or not.
        MailCount.text = mails.Count.ToString();

        if (ResetScroll)
        {
            ScrollView.ResetPosition();
        }
    }
    private void CreateMailCard(MailData mail)
    {
        GameObject go = Instantiate(ItemPrefab) as GameObject;

        // The scale is saved and restored because reparenting through transform.parent keeps world
        // scale and would otherwise change localScale.
        Vector3 localScale = go.transform.localScale;
        go.transform.parent = ItemsContainer.transform;
        go.transform.localScale = localScale;

        go.transform.localPosition = new Vector3(0, -Offset, 0);
        go.transform.localRotation = Quaternion.identity;
        // With a card height of 100 and ItemMargin 10, the second card goes to y = -110 and the
        // third to y = -220.
        Offset += go.GetComponent<UIWidget>().height + ItemMargin;

        // Passing true also reaches inactive children, so drags anywhere on the card scroll the
        // list.
        var dragScrolls = go.GetComponentsInChildren<UIDragScrollView>(true);
        foreach (var drag in dragScrolls)
            drag.scrollView = this.ScrollView;
        MailCard card = go.GetComponent<MailCard>();
        card.SetMail(mail);
        Cards.Add(go);
    }

    public bool HasNewMail()
    {
        List<MailData> mails = new List<MailData>();
        mails.AddRange(PlayerInfo.ActiveHero.Mail.Values);
        mails.AddRange(PlayerInfo.Instance.Mail.Values);
        mails = mails.OrderBy(m => m.created).ToList();
        // Returns true at the first unconsumed mail; the result does not depend on the sort order.
        foreach (MailData mail in mails)
        {
            if (!mail.consumed)
                return true;
        }
        return false;
    }

    public override void Hide()
    {
        base.Hide();
        NavigationPanel.Instance.UpdateNewIndicators();
    }
}
