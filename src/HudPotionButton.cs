/*
 * HUD button for one equipped potion slot. Start finds its child widgets by name and hides the
 * button. SetPotion then shows the count and icon or hides the button, and UpdateCharge drives the
 * cooldown overlay. A click reports ButtonIndex to OnClickHahdler only when the potion is fully
 * charged.
 */
using UnityEngine;
using System;

public class HudPotionButton : MonoBehaviour
{
    public int ButtonIndex = -1;

    public Action<int> OnClickHahdler = null;

    UIButton Button;
    UILabel CountLabel;
    UISprite CooldownOverlay;
    Transform IconContainer;
    float Charge = 0;
    string potionItemId = null;
        
    void Start()
    {
        Button = gameObject.GetComponent<UIButton>();
        // Needs children named CountLabel, CooldownOverlay and IconContainer, which SetPotion and
        // UpdateCharge rely on.
        CountLabel = transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>();
        CooldownOverlay = transform.FindChild("CooldownOverlay").gameObject.GetComponent<UISprite>();
        IconContainer = transform.FindChild("IconContainer");
        SetPotion(null);
    }

    public bool SetPotion(HeroStats.EquippedPotionInfo potion)
    {
        // Returns whether the button is shown; a null potion or a count of zero or less hides it.
        if (potion != null && potion.Count > 0)
        {
            CountLabel.text = potion.Count.ToString();
            Button.gameObject.SetActive(true);
            updatePotionIcon(potion.PotionData.ItemId);
            return true;
        }
        else
        {
            Button.gameObject.SetActive(false);
            return false;
        }
    }

    void updatePotionIcon(string itemId)
    {
        // The icon is rebuilt only when the item id changes, so repeated calls with the same
        // potion keep the current icon.
        if (potionItemId != itemId)
        {
            potionItemId = itemId;
            foreach (Transform child in IconContainer)
            {
                if (child && child.gameObject)
                {
                    Destroy(child.gameObject);
                }
            }
            GameObject iconPrefab = (GameObject)Resources.Load(string.Format("Equipment/InventoryPrefabs/{0}", itemId));
            if (iconPrefab == null)
            {
                Debug.LogError("Failed to load potion icon for itemId='" + itemId + "'!");
            }
            else
            {
                GameObject newIconObj = (GameObject)Instantiate(iconPrefab);
                // The scale is saved because setting the parent keeps world scale and would change
                // the local scale; it is restored afterwards.
                Vector3 scale = newIconObj.transform.localScale;

                newIconObj.transform.parent = IconContainer;
                newIconObj.transform.localScale = scale;
                newIconObj.transform.localRotation = Quaternion.identity;
                newIconObj.transform.localPosition = Vector3.zero;
            }
        }
    }

    public void UpdateCharge(float charge)
    {
        Charge = charge;
        // The overlay shows only while charge is below 1 and fills in proportion to it.
        CooldownOverlay.enabled = charge < 1;
        CooldownOverlay.fillAmount = charge;
    }
    
    public void OnButtonClick()
    {
        if (Charge >= 1 && OnClickHahdler != null)
        {
            OnClickHahdler(ButtonIndex);
        }
    }
}
