/*
 * Plays flying drop-item effects from a pool and counts the finished ones in a label. Create takes
 * a player from FreePlayers or instantiates a new one and tracks it in Players. When its OnFinish
 * callback fires, the player goes back to the pool and the count rises. Reset stops the active
 * players, returns them to the pool and hides the count.
 */
using UnityEngine;

public class HudDropItemContainer : MonoBehaviour
{    
    public UILabel ItemsCountLabel;
    public GameObject DropItemEffectPlayerPrefab;

    int itemsCount = 0;

    System.Collections.Generic.List<DropItemEffectPlayer> Players = new System.Collections.Generic.List<DropItemEffectPlayer>();
    System.Collections.Generic.List<DropItemEffectPlayer> FreePlayers = new System.Collections.Generic.List<DropItemEffectPlayer>();
    
	public void Create(Vector3 startPosition, string itemId, ItemsDB.Rarity rarity)
    {
        DropItemEffectPlayer p = getFreePlayer();
        p.OnFinish = OnPlayerFinished;
        Players.Add(p);
        p.Play(startPosition, itemId, rarity);
    }

    public void Reset()
    {
        foreach (DropItemEffectPlayer player in Players)
        {
            if (player)
            {
                player.Stop();
                FreePlayers.Add(player);
            }
        }
        // Replacing the list also drops destroyed entries that the loop skipped.
        Players = new System.Collections.Generic.List<DropItemEffectPlayer>();

        itemsCount = 0;
        ItemsCountLabel.enabled = false;
    }

    DropItemEffectPlayer getFreePlayer()
    {
        DropItemEffectPlayer player = null;
        if (FreePlayers.Count > 0)
        {
            // Takes from the end of the list so removal shifts no other entries.
            player = FreePlayers[FreePlayers.Count - 1];
            FreePlayers.RemoveAt(FreePlayers.Count - 1);
        }
        else
        {
            GameObject effectObject = Instantiate(DropItemEffectPlayerPrefab) as GameObject;
            player = effectObject.GetComponent<DropItemEffectPlayer>();
            if (player == null)
            {
                Debug.LogError("DropItemEffectPlayerPrefab doesn't contain 'DropItemEffectPlayer' component!");
            }
        }
        return player;
    }

    void OnPlayerFinished(DropItemEffectPlayer player)
    {
        Players.Remove(player);
        FreePlayers.Add(player);
        
        // The count rises only when an effect finishes; effects stopped by Reset are not counted.
        itemsCount++;
        ItemsCountLabel.text = itemsCount.ToString();
        ItemsCountLabel.enabled = true;
    }
}
