/*
 * Chest popup that previews a chest and then shows what it dropped. ShowChestPopup stores the
 * chest's guid, activates the popup, clears any earlier reward cells and resets the buttons to the
 * open or cancel state. The open button sends that guid to the server. On success the buttons
 * switch to Done, one reward cell per dropped item is centred in a row, and the inventory is
 * refreshed with its selection cleared. On failure the error is logged and the popup stays as it
 * was.
 */
using UnityEngine;

using MainMenu.ItemsEnumerable;

using Connection;


public class MainMenuChestPopup : MonoBehaviour
{
  /// <summary>
  /// Horizontal distance in local units between the centres of neighbouring reward cells.
  /// </summary>
  private const int itemSize = 124;

  public InventoryItemSlot ChestItemIcon;
  public UILabel ChestItemNameLabel;
  public UILabel ChestItemNameLabel2;
  public UILabel ChestItemDescriptionLabel;
  public GameObject RewardsContainer;
  public GameObject RewardItemCellPrefab;
  public GameObject TapOpenButtonHint;
  public GameObject OpenButton;
  public GameObject CancelButton;
  public GameObject DoneButton;

  /// <summary>
  /// Set by ShowChestPopup; the open request sends whatever chest was shown last.
  /// </summary>
  private int chestItemGuid = 0;

  public bool Shown { get; private set; }


  public void ShowChestPopup(InventoryItem chestItem)
  {
    chestItemGuid = chestItem.ItemGuid;

    Show();

    // The single-item adapter is passed index -1.
    ChestItemIcon.Init(new SingleItemSlotAdapter<InventoryItem>(chestItem), -1);

    // Rewards left from a previous opening are destroyed before a new chest is shown.
    foreach (Transform child in RewardsContainer.transform) 
      if (child.gameObject)
        Destroy(child.gameObject);

    OpenButton.SetActive(true);
    CancelButton.SetActive(true);
    TapOpenButtonHint.SetActive(true);
    DoneButton.SetActive(false);

    ChestItemNameLabel.text = chestItem.NameString;
    ChestItemNameLabel2.text = chestItem.NameString;
    ChestItemDescriptionLabel.text = chestItem.DescriptionString;
  }


  
  private void Show()
  {
    Shown = true;
    gameObject.SetActive(true);
  }

  public void Hide()
  {
    Shown = false;
    gameObject.SetActive(false);
  }

  protected void Awake()
  {
    Shown = false;
  }

  public void onBackButtonClick()
  {
    Hide();
  }

  public void onDoneButtonClick()
  {
    Hide();
  }


  public void onOpenChestButtonClick()
  {
    // The request is asynchronous; the outcome arrives in onOpenChestDone.
    ConnectionManager.Instance.OpenChest(new OpenChestContext(chestItemGuid, onOpenChestDone));
  }

  private void onOpenChestDone(ConnectionHandlerContext context)
  {
    if (context.Success)
    {
      OpenButton.SetActive(false);
      CancelButton.SetActive(false);
      TapOpenButtonHint.SetActive(false);
      DoneButton.SetActive(true);

      OpenChestContext openChestContext = context as OpenChestContext;
      
      int listIndex = 0;
      foreach (ItemsDB.RewardItemInfo rewardInfo in openChestContext.RewardItems)
      {
        // Centres the row on x = 0: with 3 rewards the cells land at -124, 0 and 124, with 2 at
        // -62 and 62; listIndex++ uses the old value, then advances.
        int x = (2 * listIndex++ - (openChestContext.RewardItems.Count - 1)) * itemSize / 2;


        var instance = Instantiate(RewardItemCellPrefab) as GameObject;
        // Saved and restored because reparenting through transform.parent would alter localScale.
        var localScale = instance.transform.localScale;

        instance.transform.parent = RewardsContainer.transform;
        instance.transform.localPosition = new Vector3(x, 0, 0);
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = localScale;

        var cell = instance.GetComponent<RewardInfoSlot>();
        cell.Init(new RewardInfoSlotAdapter(rewardInfo), 0);
      }

      //update invertory
      InventoryPanel.Instance.RefreshStorage();

      //unselect selected table slot
      InventoryPanel.Instance.EquipmentSlotsManager.UnselectItem(true);
    }
    else
    {
      // On failure the buttons stay in the open state, so the player can try again.
      Debug.LogError("Open chest error, server returned error: " + context.ErrorCode);
    }
  }
}
