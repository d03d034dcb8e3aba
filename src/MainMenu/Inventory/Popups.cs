/*
 * PopupWindowManager is a singleton whose static reference is set in Awake. It creates each popup
 * from a prefab held by PopupWindowManagerContext the first time that popup's property is read,
 * caches it, and parents it under the context's PopupAnchors with a reset local transform. The
 * shop panel and the discount popup are created the same way, but through their Show methods. The
 * popups in the namespace fill NGUI labels from the context given to Show, and the two info popups
 * do nothing while the static BlockInfoPopups is set. ItemsStorage filters the player's inventory
 * into pages, keeps one selected slot and reports it to InventoryPanel.
 */
using CymeVik;
using Connection;
using MainMenu;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PopupWindowManagerContext))]
public class PopupWindowManager : MonoBehaviourExt
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only when it still points to this object, so
	/// destroying an older manager does not wipe a newer one's registration.
	/// </summary>
	private static PopupWindowManager instance;
	public static PopupWindowManager Instance
	{
		get
		{
			// The error is only logged; callers still get null and will throw if they dereference
			// it.
			if (instance == null)
			{
				Debug.LogError("PopupWindowManager: access to instance before initialize");
			}
			return instance;
		}
	}

	/// <summary>
	/// Filled in Awake; every popup getter and Show method reads it, so none of them may run before
	/// this component's Awake.
	/// </summary>
	private PopupWindowManagerContext context;

	/// <summary>
	/// Lazily creates and caches the popup; the properties below repeat this pattern with their own
	/// prefab fields.
	/// </summary>
	public ConfirmationPopUp ConfirmationPopup
	{
		get
		{
			// Unity's overloaded == treats a destroyed popup as null, so a popup destroyed
			// elsewhere is instantiated again on the next read.
			if (confirmationPopup == null)
			{
                confirmationPopup = InstantiatePopup<ConfirmationPopUp>(context.ConfirmationPopupPrefab);
				// When the prefab root has no such component, InstantiatePopup returns null, the
				// error is logged, null is returned, and the next read instantiates the prefab
				// again.
				if (confirmationPopup == null)
				{
					Error("In prefab not found ConfirmationPopUp");
				}
			}
			return confirmationPopup;
		}
	}
	private ConfirmationPopUp confirmationPopup;

	/// <summary>
	/// Same create-on-first-read caching as ConfirmationPopup, using InfoPopupPrefab.
	/// </summary>
	public InfoPopUp InfoPopup
	{
		get
		{
			if (infoPopup == null)
			{
                infoPopup = InstantiatePopup<InfoPopUp>(context.InfoPopupPrefab);
				if (infoPopup == null)
				{
					Error("In prefab not found InfoPopUp");
				}
			}
			return infoPopup;
		}
	}
	private InfoPopUp infoPopup;

	public ResourceLimitPopUp ResourceLimitPopup
	{
		get
		{
			if (resourceLimitPopup == null)
			{
                resourceLimitPopup = InstantiatePopup<ResourceLimitPopUp>(context.ResourceLimitPopUpPrefab);
				if (resourceLimitPopup == null)
				{
					Error("In prefab not found ResourceLimitPopUp");
				}
			}
			return resourceLimitPopup;
		}
	}
	private ResourceLimitPopUp resourceLimitPopup;

	/// <summary>
	/// Same lazy creation, using ItemInfoPopupPrefab.
	/// </summary>
	public ItemInfoPopUp ItemInfoPopup
	{
		get
		{
			if (itemInfoPopup == null)
			{
                itemInfoPopup = InstantiatePopup<ItemInfoPopUp>(context.ItemInfoPopupPrefab);
				if (itemInfoPopup == null)
				{
					Error("In prefab not found itemInfoPopup");
				}
			}
			return itemInfoPopup;
		}
	}
	private ItemInfoPopUp itemInfoPopup;

	public BuyInvetorySlotPopup BuyInvetorySlotPopup
	{
		get
		{
			if (buyInvetorySlotPopup == null)
			{
                buyInvetorySlotPopup = InstantiatePopup<BuyInvetorySlotPopup>(context.BuyInvetorySlotPrefab);
				if (buyInvetorySlotPopup == null)
				{
					Error("In prefab not found BuyInvetorySlot");
				}
			}
			return buyInvetorySlotPopup;
		}
	}
	private BuyInvetorySlotPopup buyInvetorySlotPopup;

	/// <summary>
	/// Same lazy creation, using RewardInfoPopupPrefab; RewardInfoPopup.Show still checks
	/// BlockInfoPopups itself.
	/// </summary>
	public RewardInfoPopup RewardInfoPopup
	{
		get
		{
			if (rewardInfoPopup == null)
			{
                rewardInfoPopup = InstantiatePopup<RewardInfoPopup>(context.RewardInfoPopupPrefab);

				if (rewardInfoPopup == null)
				{
					Error("In prefab not found RewardInfoPopup");
				}
			}
			return rewardInfoPopup;
		}
	}
	private RewardInfoPopup rewardInfoPopup;

	/// <summary>
	/// Same lazy creation, using ResourceInfoPopupPrefab; the popup's Show checks BlockInfoPopups.
	/// </summary>
	public ResourceInfoPopup ResourceInfoPopup
	{
		get
		{
			if (resourceInfoPopup == null)
			{
                resourceInfoPopup = InstantiatePopup<ResourceInfoPopup>(context.ResourceInfoPopupPrefab);

                if (resourceInfoPopup == null)
				{
					Error("In prefab not found ResourceInfoPopup");
				}
			}
			return resourceInfoPopup;
		}
	}
	private ResourceInfoPopup resourceInfoPopup;

	/// <summary>
	/// Read by RateUsTimer.TryShowRateUsPopup when the play-time and 24-hour conditions are met.
	/// </summary>
	public RateUsPoup RateUsPopup
    {
        get
        {
            if (rateUsPopup == null)
            {
                rateUsPopup = InstantiatePopup<RateUsPoup>(context.RateUsPopupPrefab);

                if (rateUsPopup == null)
                {
                    Error("In prefab not found RateUsPopup");
                }
            }
            return rateUsPopup;
        }
    }
    private RateUsPoup rateUsPopup;

    public FeedbackPopup FeedbackPopup
    {
        get
        {
            if (feedbackPopup == null)
            {
                feedbackPopup = InstantiatePopup<FeedbackPopup>(context.FeedbackPopupPrefab);

                if (feedbackPopup == null)
                {
                    Error("In prefab not found FeedbackPopup");
                }
            }
            return feedbackPopup;
        }
    }
	private FeedbackPopup feedbackPopup;

    /// <summary>
    /// Same lazy creation, using EnergyPopupPrefab.
    /// </summary>
    public EnergyPopup EnergyPopup
	{
		get
		{
			if (energyPopup == null)
			{
                energyPopup = InstantiatePopup<EnergyPopup>(context.EnergyPopupPrefab);

				if (energyPopup == null)
				{
					Error("In prefab not found BuyInvetorySlot");
				}
			}
			return energyPopup;
		}
	}
	private EnergyPopup energyPopup;

	/// <summary>
	/// Static, so it is shared by every manager and outlives any one of them; while true,
	/// ResourceInfoPopup.Show and RewardInfoPopup.Show return without opening or storing their
	/// context.
	/// </summary>
	public static bool BlockInfoPopups = false;

	/// <summary>
	/// Kept between calls and reused unless DestroyShopOnClose removes it when the shop closes.
	/// </summary>
	private ShopPanel shopPanelInstance;

    private ShopDiscountPopup shopDiscountPopupInstance;

	/// <summary>
	/// Creates the panel on first use, then shows the category and hands the panel a close callback
	/// that runs the caller's callback before the panel is destroyed.
	/// </summary>
	public void ShowShop(ItemsDB.ShopCategory categoty, bool lockedInCategory = false, System.Action oPopupClosed = null)
	{
		if(!shopPanelInstance)
        {
            shopPanelInstance = InstantiatePopup<ShopPanel>(context.ShopPanelPrefab);
        }

		// The lambda reads the shopPanelInstance field when the panel closes, not a copy captured
		// now, so it acts on whatever panel the field holds at that moment.
		shopPanelInstance.ShowCategory(categoty, lockedInCategory, new System.Action(() => 
		{
			if(oPopupClosed != null)
			{
				oPopupClosed.Invoke();
			}
			// Destroy takes the panel's GameObject, so the panel leaves the scene; the null check
			// on shopPanelInstance then sees a destroyed component and the next ShowShop
			// instantiates another prefab.
			if(shopPanelInstance && context.DestroyShopOnClose)
			{
				Destroy(shopPanelInstance.gameObject);
			}
		}));
	}

    /// <summary>
    /// The discount popup is created once and never destroyed here; oPopupClosed and fromShop are
    /// passed through unchanged.
    /// </summary>
    public void ShowShopDiscount(string discountId, Action oPopupClosed, bool fromShop)
    {
        if (!shopDiscountPopupInstance)
        {
            shopDiscountPopupInstance = InstantiatePopup<ShopDiscountPopup>(context.ShopDiscountPopupPrefab);
        }

        shopDiscountPopupInstance.ShowDiscount(discountId, oPopupClosed, fromShop);
    }

    /// <summary>
    /// Overwrites instance without checking it, so a second manager that wakes later takes over the
    /// static reference.
    /// </summary>
    protected void Awake()
	{
		instance = this;
		context = GetComponent<PopupWindowManagerContext>();
	}

    protected override void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		base.OnDestroy();
	}

    /// <summary>
    /// Clones the prefab under PopupAnchors and returns the T found on the clone's root object
    /// only; a T on a child object is not found.
    /// </summary>
    private T InstantiatePopup<T>(GameObject prefab) where T : MonoBehaviour
    {
        GameObject popupObject = (GameObject)GameObject.Instantiate(prefab);

        // Assigning transform.parent keeps the clone's world pose, so the local position, rotation
        // and scale are reset afterwards to place it at the anchor's origin, inheriting the
        // anchor's scale.
        popupObject.transform.parent = context.PopupAnchors;
        popupObject.transform.localPosition = Vector3.zero;
        popupObject.transform.localRotation = Quaternion.identity;
        popupObject.transform.localScale = Vector3.one;

        // Returns null when the root lacks T; the clone stays in the scene either way.
        return popupObject.GetComponent<T>();
    }
}

/// <summary>
/// Holds the inspector-assigned prefabs that PopupWindowManager clones, one field per popup type.
/// </summary>
public class PopupWindowManagerContext : MonoBehaviour
{
    public GameObject ConfirmationPopupPrefab;
    public GameObject InfoPopupPrefab;
    public GameObject ResourceLimitPopUpPrefab;
    public GameObject ItemInfoPopupPrefab;
    public GameObject BuyInvetorySlotPrefab;
    public GameObject RewardInfoPopupPrefab;
    public GameObject ResourceInfoPopupPrefab;
    public GameObject EnergyPopupPrefab;
    public GameObject ShopPanelPrefab;
    public GameObject ShopDiscountPopupPrefab;
    public GameObject RateUsPopupPrefab;
    public GameObject FeedbackPopupPrefab;
    
    /// <summary>
    /// When true, ShowShop's close callback destroys the shop panel, so each ShowShop call creates
    /// a new one.
    /// </summary>
    public bool DestroyShopOnClose = false;

    [SerializeField]public Transform PopupAnchors;

    /// <summary>
    /// Falls back to this object's transform when no anchor is assigned, so InstantiatePopup has a
    /// parent to attach to.
    /// </summary>
    protected void Awake()
    {
        if (PopupAnchors == null)
        {
            PopupAnchors = gameObject.transform;
        }
    }
}

namespace MainMenu.Inventory
{
	/// <summary>
	/// Shows one resource item's icon, localized name, rarity with its slot colour, and
	/// description.
	/// </summary>
	public class ResourceInfoPopup : ModalWindow<MainMenu.ItemsEnumerable.ResourceInfoSlotAdapter.ResourceInfoSlotContext>
	{
		
		private MainMenu.ItemsEnumerable.ResourceInfoSlotAdapter.ResourceInfoSlotContext resources;
		private MainMenu.ItemsEnumerable.ResourceInfoSlotAdapter iconAdapter;

		public UILabel NameLabel;
		public UILabel RarityLabel;
		public UILabel RequirementLabel;
		public UILabel SuitableHeroesLabel;
		public UILabel DiscriptionLabel;

		public MainMenu.ItemsEnumerable.ResourceInfoSlot Icon;

		/// <summary>
		/// Only NameLabel, RarityLabel and RequirementLabel are passed to CheckProperty; the other
		/// fields are used in RefreshInfo without that check.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			CheckProperty(NameLabel, "NameLabel");
			CheckProperty(RarityLabel, "RarityLabel");
			CheckProperty(RequirementLabel, "RequirementLabel");
		}

		public override void Show(MainMenu.ItemsEnumerable.ResourceInfoSlotAdapter.ResourceInfoSlotContext context)
		{
			// Returns before base.Show, so the window does not open and resources keeps the
			// previous context.
			if (PopupWindowManager.BlockInfoPopups)
			{
				return;
			}

			base.Show(context);
			resources = context;
			RefreshInfo();
		}
		/// <summary>
		/// Builds a new icon adapter on every call. The name comes from the context's ItemId, while
		/// the rarity, colour and description come from the context's Data; the requirement and
		/// hero labels are emptied.
		/// </summary>
		protected void RefreshInfo()
		{
			if (resources == null) return;

			iconAdapter = new MainMenu.ItemsEnumerable.ResourceInfoSlotAdapter(resources.Data, resources.NecessaryAmount);
			Icon.Init(iconAdapter, 0);

			NameLabel.text = resources.ItemId.LocalizedItemName();
			RarityLabel.text = resources.Data.Rarity.LocalizedItemRarity();
			RarityLabel.color = ItemsViewSettings.Instance.GetSlotColorForItem(resources.Data.Rarity);
			RequirementLabel.text = string.Empty;
			SuitableHeroesLabel.text = string.Empty;
			DiscriptionLabel.text = resources.Data.ItemId.LocalizedItemDescription();
		}
	}

    /// <summary>
    /// Dialog with a header, a text, a spawned view of one resource item and two captioned buttons;
    /// the button pressed is reported as true (Ok) or false (No) through the context's callback.
    /// </summary>
    public class ResourceLimitPopUp : ModalWindow<ResourceLimitPopUp.PopupContext>
    {
        /// <summary>
        /// Immutable input for one showing; the readonly fields are set only by the constructor.
        /// </summary>
        public class PopupContext
        {
            public readonly string Header;
            public readonly string Text;
            public readonly string ResourceItemId;
            public readonly string OkButtonText;
            public readonly string NoButtonText;
            /// <summary>
            /// May be null; both button handlers check it before invoking it.
            /// </summary>
            public readonly System.Action<bool> DialogResultCallback;

            public PopupContext(string header, string text, string resourceItemId, string okButtonText, string noButtonText, Action<bool> dialogResultCallback)
            {
                Header = header;
                Text = text;
                ResourceItemId = resourceItemId;
                DialogResultCallback = dialogResultCallback;
                OkButtonText = okButtonText;
                NoButtonText = noButtonText;
            }
        }

        public UILabel Header;
        public UILabel Text;
        public Transform ItemViewPivot;
        public UILabel OkButtonCaption;
        public UILabel NoButtonCaption;

        /// <summary>
        /// Added to the depth of every widget under ItemViewPivot each time an item view is loaded,
        /// for example a widget at depth 2 with an offset of 10 ends at 12.
        /// </summary>
        public int ItemViewNGUIDepthOffset = 0;

        private PopupContext Context;
        private GameObject ItemView;

        protected override void Awake()
        {
            base.Awake();

            CheckProperty(Header, "Header");
            CheckProperty(Text, "Text");
        }
        /// <summary>
        /// Context must be assigned before FillPopup, which reads every field from it.
        /// </summary>
        public override void Show(PopupContext context)
        {
            base.Show(context);

            Context = context;
            FillPopup();
        }

        private void FillPopup()
        {
            Header.text = Context.Header;
            Text.text = Context.Text;

            LoadItemView();

            OkButtonCaption.text = Context.OkButtonText;
            NoButtonCaption.text = Context.NoButtonText;
        }

        /// <summary>
        /// Replaces the previous item view so that repeated Show calls do not stack views under the
        /// pivot.
        /// </summary>
        private void LoadItemView()
        {
            if (ItemView)
            {
                // Destroy takes effect at the end of the frame, so the old view is still a child
                // of the pivot when FixNGUIDepth runs below.
                Destroy(ItemView);
            }

            ItemView = (GameObject)Instantiate(ItemsViewSettings.Instance.GetView(Context.ResourceItemId));

            ItemView.transform.parent = ItemViewPivot.transform;
            ItemView.transform.localPosition = Vector3.zero;
            ItemView.transform.localScale = Vector3.one;
            ItemView.transform.localRotation = Quaternion.identity;

            // The offset is applied to all widgets under the pivot, not only to the new view's
            // widgets; a widget that stays under the pivot gains it again on every Show, e.g.
            // depth 5 with offset 3 becomes 8, then 11.
            FixNGUIDepth(ItemViewPivot, ItemViewNGUIDepthOffset);
        }

        private void FixNGUIDepth(Transform root, int offset)
        {
            // The true argument includes inactive children, and GetComponentsInChildren also
            // returns a widget on the root itself.
            UIWidget[] widgets = root.transform.GetComponentsInChildren<UIWidget>(true);

            foreach (var widget in widgets)
            {
                widget.depth += offset;
            }
        }

        public void OnButtonOkClick()
        {
            // The window is closed before the callback runs, so a callback that opens another
            // window does so after this one has closed.
            Close();

            if (Context.DialogResultCallback != null)
            {
                Context.DialogResultCallback(true);
            }
        }

        public void OnButtonNoClick()
        {
            Close();

            if (Context.DialogResultCallback != null)
            {
                Context.DialogResultCallback(false);
            }
        }
    }

	/// <summary>
	/// Shows a reward item's icon, name, rarity and description, plus stats, specials and a level
	/// requirement depending on the item's type flags.
	/// </summary>
	public class RewardInfoPopup : ModalWindow<ItemsDB.RewardItemInfo>
	{
		
		private ItemsDB.RewardItemInfo reward;
		private MainMenu.ItemsEnumerable.RewardInfoSlotAdapter iconAdapter;

		public UILabel NameLabel;
		public UILabel RarityLabel;
		public UILabel RequirementLabel;
		public UILabel SuitableHeroesLabel;
		public UILabel StatsLabel;
		public UILabel SpecialLabel;
		public UILabel DiscriptionLabel;

		public MainMenu.ItemsEnumerable.RewardInfoSlot Icon;

		public GameObject StatSection;

		protected override void Awake()
		{
			base.Awake();

			CheckProperty(NameLabel, "NameLabel");
			CheckProperty(RarityLabel, "RarityLabel");
			CheckProperty(RequirementLabel, "RequirementLabel");
			CheckProperty(StatsLabel, "StatsLabel");
		}

		public override void Show(ItemsDB.RewardItemInfo context)
		{
			// As in ResourceInfoPopup, a blocked call opens nothing and keeps the previous reward.
			if (PopupWindowManager.BlockInfoPopups)
			{
				return;
			}

			base.Show(context);
			reward = context;
			RefreshInfo();
		}
		/// <summary>
		/// Clears every text label first, so a popup reused for a different reward shows nothing
		/// from the earlier one; the type branches then fill only what applies.
		/// </summary>
		protected void RefreshInfo()
		{
			if (reward == null) return;

			iconAdapter = new MainMenu.ItemsEnumerable.RewardInfoSlotAdapter(reward);
			Icon.Init(iconAdapter, 0);

			NameLabel.text = reward.ItemId.LocalizedItemName();
			RarityLabel.text = reward.Rarity.LocalizedItemRarity();
			RarityLabel.color = ItemsViewSettings.Instance.GetSlotColorForItem(reward.Rarity);
			RequirementLabel.text = string.Empty;
			SuitableHeroesLabel.text = string.Empty;

			StatsLabel.text = string.Empty;
			SpecialLabel.text = string.Empty;
			DiscriptionLabel.text = reward.ItemId.LocalizedItemDescription();

			RequirementLabel.text = string.Empty;
			SuitableHeroesLabel.text = string.Empty;

			var itemData = ItemsDB.GetItemData(reward.ItemId);

			// ItemType is a bit mask; Upgradeable is tested before Potions, so an item carrying
			// both bits takes the equipment branch.
			if ((itemData.ItemType & InventoryItem.Type.Upgradeable) != 0)
			{
				// Requires every Upgradeable item's data to be an EquipmentItemData; otherwise the
				// as cast yields null and the next line throws.
				var equipmentData = itemData as EquipmentItemData;
				// Copies BaseStats into a new dictionary, so the bonus step works on this copy
				// instead of receiving the item data's own dictionary.
				var stats = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>(equipmentData.BaseStats);

				EquipmentItem.ApplyBonusesToItemStats(stats, 0, reward.Rarity);

				StatSection.SetActive(true);
				StatsLabel.text = EquipmentItem.GetStatsStrings(stats);

				// Above Good, the rarity's integer value fills the format placeholder; at exactly
				// Good a fixed string is used; below Good SpecialLabel stays empty.
				if (reward.Rarity > ItemsDB.Rarity.Good)
				{
					SpecialLabel.text = string.Format("UI_REWARD_INFO_POPUP_ITEM_ADD_1_TO_N_SPECIALS".LocalizedString(), (int)reward.Rarity);
				}
				else if (reward.Rarity == ItemsDB.Rarity.Good)
				{
					SpecialLabel.text = "UI_REWARD_INFO_POPUP_ITEM_ADD_1_SPECIAL".LocalizedString();
				}
			}
			else if ((itemData.ItemType & InventoryItem.Type.Potions) != 0)
			{
				var potionData = itemData as PotionItemData;

				StatSection.SetActive(true);
				StatsLabel.text = potionData.StatsString;

				// A MinLevel of 0 adds no requirement line. The label shows MinLevel + 1, but the
				// raw value is compared with the hero's level: with MinLevel 4 the label reads 5
				// and turns red while the active hero's level is below 4.
				if (potionData.MinLevel > 0)
				{
					RequirementLabel.text = string.Format("UI_INVENTORY_ITEM_REQUIREMENTS".LocalizedString(), potionData.MinLevel + 1);

					if (potionData.MinLevel > PlayerInfo.ActiveHero.Level)
					{
						// NGUI colour markup shows the text in red, and [-] restores the previous
						// colour.
						RequirementLabel.text = "[c][ff0000]" + RequirementLabel.text + "[-]";
					}
				}
			}
			else
			{
				// Items that are neither equipment nor potions hide the stats section; its labels
				// were already emptied above.
				StatSection.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Backpack view over the player's inventory: it filters items by type into the paged
	/// ItemsStorageBase, holds at most one selected slot, and pushes the selected item to
	/// InventoryPanel for comparison.
	/// </summary>
	public class ItemsStorage : ItemsStorageBase<StorageSlot>
    {
		/// <summary>
		/// -1 means nothing is selected. The value is a slot on the current page and is resolved
		/// through GetTotalIndex, which is why page changes clear it.
		/// </summary>
		private int selectedSlot = -1;
		/// <summary>
		/// Starts as All, and Refresh reapplies whatever filter was last used.
		/// </summary>
		private InventoryItem.Type curFilter = InventoryItem.Type.All;

		public virtual StorageType StorageType
		{
			get { return StorageType.Backpack; }
		}

		public int SelectedSlot { get { return selectedSlot; } }

        #region implemented abstract members of ItemsStorageBase
        protected override int GetStorageCapacity()
        {
            // The storage is sized by the inventory's occupied slot count.
            return PlayerInfo.Inventory.OccupiedSlotsCount;
        }

        /// <summary>
        /// Virtual, so a derived storage can supply another item source together with its own
        /// StorageType.
        /// </summary>
        protected virtual IEnumerable<InventoryItem> GetItems()
        {
            return PlayerInfo.Inventory.Items;
        }
        #endregion

		#region implemented abstract members of ItemsStorageBase
		/// <summary>
		/// The selection is cleared only when the base class actually moved to another page.
		/// </summary>
		public override bool NextPage ()
		{
			if (base.NextPage ()) 
			{
				UnselectItem (true);
				return true;
			}
			return false;
		}

		public override bool PreviousPage ()
		{
			if (base.PreviousPage ()) 
			{
				UnselectItem (true);
				return true;
			}
			return false;
		}
		#endregion

		protected override void Start()
		{
			base.Start();
			// Runs after the base Start, so the panel gets its initial compare state, which is
			// empty while nothing is selected.
			RefreshCompareInfo();
		}

		protected override void InitSlot(StorageSlot slot, int slotIndex)
		{
			slot.Slot = slotIndex;
			slot.Storage = this;
		}

		public virtual void StartTransaction(int slot)
		{
			// Slots that are not available start no transaction; EndTransaction does not run this
			// check.
			if (!CheckSlotAvailable(slot))
				return;

			StorageTransaction.Start(new TransactionContext(GetItem(slot), StorageType, GetTotalIndex(slot)));
		}

		public virtual void EndTransaction(int slot)
		{
			StorageTransaction.End(new TransactionContext(GetItem(slot), StorageType, GetTotalIndex(slot)));
		}

		public void Refresh()
		{
			FillItems(curFilter);
		}

		/// <summary>
		/// Keeps the current page where possible: on page 3 of 5 (0-based), a filter that leaves 2
		/// pages clamps to page 1. The selection is kept, so the compare info is reread for
		/// whatever item now occupies that slot.
		/// </summary>
		public void ApplyFilter(InventoryItem.Type filter)
		{
			int lastPage = CurrentPage;
			FillItems(filter);
			Enable = true;
			CurrentPage = Mathf.Clamp(lastPage, 0, PageCount - 1);
			RefreshCompareInfo();
		}

		private void FillItems(InventoryItem.Type filter)
		{
			curFilter = filter;
			Items.Clear();
			foreach (var item in GetItems())
			{
				// An item is kept when its type shares any bit with the filter, and the
				// inventory's order is preserved.
				if ((item.Data.ItemType & filter) != 0)
					Items.Add(item);
			}
		}

		/// <summary>
		/// The select sound plays before any check, so it is heard even when the slot is locked or
		/// empty.
		/// </summary>
		public void SelectItem(int slot)
		{
			if (AudioManager.Instance)
			{		
				AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemSelect);		
			}
			
			if (!CheckSlotAvailable(slot))
			{
				// A slot that is not available clears the selection and opens the popup for buying
				// inventory slots instead of selecting.
				UnselectItem(true);
				InventoryPanel.Instance.OpenBuyInvetorySlotPopup();
				return;
			}

			if (GetItem(slot) == null)
			{
				UnselectItem(true);
				return;
			}

			// Selecting the already selected slot keeps it selected; there is no toggle.
			selectedSlot = slot;

			RefreshCompareInfo();
		}

		/// <summary>
		/// Clears the selection only when that slot is the selected one, so other slots' events
		/// leave it intact.
		/// </summary>
		public void UnselectItem(int slot)
		{
			if (selectedSlot == slot)
			{
				UnselectItem(true);
			}
		}

		/// <summary>
		/// Passing false skips the InventoryPanel update for callers that refresh it themselves.
		/// </summary>
		public void UnselectItem(bool refreshCompareInfo)
		{
			selectedSlot = -1;

			if (refreshCompareInfo)
				RefreshCompareInfo();
		}

		private void RefreshCompareInfo()
		{
			// With no selection, the panel receives a null item and an index of -1.
			if (selectedSlot >= 0)
				InventoryPanel.Instance.RefreshCompareInfoFromStorage(GetItem(selectedSlot), GetTotalIndex(selectedSlot));
			else
				InventoryPanel.Instance.RefreshCompareInfoFromStorage(null, -1);
		}

		public bool CheckSelection(int slot)
		{
			return slot == selectedSlot;
		}

		public virtual bool CheckSlotAvailable(int slot)
		{
			// Availability is looked up in the inventory by the slot's total index, not by its
			// position on the page.
			return PlayerInfo.Inventory.CheckAvailableStatusOnIndex(GetTotalIndex(slot));
		}

		public bool CheckSlotInTransaction(int slot)
		{
			return StorageTransaction.CheckItemInTransaction(GetItem(slot));
		}

		/// <summary>
		/// Scans the filtered items in order and returns the page of the first match, or -1 when no
		/// item matches or the list is empty.
		/// </summary>
		public int GetPageForItem(Func<InventoryItem, bool> checker)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (checker(Items[i]))
				{
					return GetTotalPage(i);
				}
			}

			return -1;
		}

		/// <summary>
		/// Searches only the slots currently on screen and returns the transform of the first slot
		/// whose item matches, or null.
		/// </summary>
		public Transform GetSlotTransformForItemOnPage(Func<InventoryItem, bool> checker)
		{
			for (int i = 0; i < Slots.Count; i++)
			{
				var item = GetItem(Slots[i].Slot);

				if (item != null && checker(item))
				{
					return Slots[i].transform;
				}
			}

			return null;
		}
    }
}
