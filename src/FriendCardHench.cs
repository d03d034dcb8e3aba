/*
 * Turns a friend card into a henchman choice for a mission. Each frame it compares server time
 * with when this friend's hero was last used, and shows either the select button or a countdown.
 * The button passes the profile to the mission boosts panel.
 */
using UnityEngine;

public class FriendCardHench : MonoBehaviour
{
    private FriendCard Card;
    public System.Action HenchSelected;

    protected void Start()
    {
        Card = GetComponent<FriendCard>();
        EventDelegate.Add(Card.HenchButton.onClick, SetHenchman);
    }

    void Update()
    {
        System.DateTime Now = Connection.ConnectionManager.Instance.GetServerTime();
        long cardId = Utility.MakeId(Card.Profile.player_id, Card.Profile.hero_guid);

        if (PlayerInfo.ActiveHero.MatesUsed.ContainsKey(cardId) && (Now - PlayerInfo.ActiveHero.MatesUsed[cardId] < StatsDB.HenchmanCooldown))
        {
            Card.HenchButton.gameObject.SetActive(false);
            Card.HenchTimer.SetActive(true);

            System.TimeSpan TimerLeft = PlayerInfo.ActiveHero.MatesUsed[cardId] + StatsDB.HenchmanCooldown - Now;

            // Hours come from the total, so waits over a day keep counting up: 26 h 5 min 3 s
            // shows as 26 : 05 : 03.
            Card.HenchTimerLabel.text = string.Format("{0:D2} : {1:D2} : {2:D2}",
                Mathf.FloorToInt((float)TimerLeft.TotalHours), TimerLeft.Minutes, TimerLeft.Seconds);
        }
        else
        {
            Card.HenchButton.gameObject.SetActive(true);
            Card.HenchTimer.SetActive(false);
        }
    }

    public void SetHenchman()
    {
        MissionDetailsBoosts.Instance.SetHenchman(Card.Profile);
    }
}
