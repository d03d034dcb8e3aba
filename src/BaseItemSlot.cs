/*
 * Base for a UI cell that mirrors one item. Each frame, Update reads the abstract Observed*
 * properties from a subclass. It rebuilds the icon only when the item id changes and switches the
 * rarity frame only when the rarity changes, but refreshes the count and level labels every time.
 * Drag events become inventory transactions: OnDrag starts one through the subclass when none is
 * active, OnDrop ends it at the slot under the pointer, and OnDragEnd cancels any transaction
 * still open.
 */
using UnityEngine;

public abstract class BaseItemSlot : MonoBehaviourExt
{
    /// <summary>
    /// Last id shown, compared by value in Update so the icon prefab is instantiated once per
    /// change rather than every frame.
    /// </summary>
    private string cachedItemId = null;
    private GameObject itemView = null;

    public UILabel CountLabel;
    public UILabel LevelLabel;

    public GameObject IconAnchor;

    public GameObject SelectionView;

    public GameObject[] RarityFrames;
    /// <summary>
    /// Starts at -1 so the first Update differs from any non-negative rarity value and picks a
    /// frame.
    /// </summary>
    private int chachedRarity = -1;

    protected abstract string ObservedItemId { get; }

    protected abstract int ObservedItemCount { get; }
    protected abstract int ObservedItemLevel { get; }
    protected abstract ItemsDB.Rarity ObservedItemRarity { get; }

    /// <summary>
    /// Lets owners apply a data change at once instead of waiting for the next frame's Update.
    /// </summary>
    public virtual void Refresh()
    {
        Update();
    }

    protected virtual void OnObservedItemUpdated()
    {
    }

    protected virtual void Update()
    {
        string itemId = ObservedItemId;

        // cachedItemId is updated even when IconAnchor is missing, so assigning an anchor later
        // does not rebuild the view until the id changes again.
        if (cachedItemId != itemId)
        {
            cachedItemId = itemId;

            if (IconAnchor != null)
            {
                // Null and empty ids both mean an empty slot. Because cachedItemId starts null, a
                // slot whose first id is null never enters this block, so SetEmptyView is not
                // called for it here.
                if (string.IsNullOrEmpty(itemId))
                {
                    Destroy(itemView);
                    SetEmptyView(true);
                }
                else
                {
                    SetView(itemId);
                }
            }
        }

        var rarity = ObservedItemRarity;
        if (this.chachedRarity != (int)rarity)
        {
            this.chachedRarity = (int)rarity;

            if (this.RarityFrames != null && this.RarityFrames.Length > 0) 
            {
                ShowRarityFrame((int)rarity);
            }
        }

        UpdateLabel();
    }


    /// <summary>
    /// Activates only the frame whose index equals the rarity value. For example, rarity 2 with
    /// four frames shows element 2 and hides 0, 1 and 3. A value outside the array hides them all,
    /// and null entries are skipped.
    /// </summary>
    private void ShowRarityFrame(int rarity)
    {
        for (int i = 0; i < this.RarityFrames.Length; i++)
        {
            if (this.RarityFrames[i])
            {
                this.RarityFrames[i].SetActive(i == rarity);
            }
        }
    }

    protected virtual void SetEmptyView(bool visibility)
    {
    }

    protected virtual void UpdateLabel()
    {
        if (CountLabel != null)
        {
            int count = ObservedItemCount;
            // A single item shows no count: 1 hides the label while 5 shows "5".
            if (count > 1)
            {
                CountLabel.text = count.ToString();
                CountLabel.gameObject.SetActive(true);
            }
            else
            {
                CountLabel.gameObject.SetActive(false);
            }
        }

        if (LevelLabel != null)
        {
            int level = ObservedItemLevel;
            // Level 0 hides the label; level 3 shows "+3".
            if (level > 0)
            {
                LevelLabel.text = "+" + level.ToString();
                LevelLabel.gameObject.SetActive(true);
            }
            else
            {
                LevelLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces any previous view with a fresh instance of the prefab registered for the id,
    /// parented under IconAnchor with a zeroed local transform so it sits centred and unscaled in
    /// the slot.
    /// </summary>
    private void SetView(string itemId)
    {
        Destroy(itemView);
        itemView = Instantiate(MainMenu.Inventory.ItemsViewSettings.Instance.GetView(itemId));
        itemView.transform.parent = IconAnchor.transform;
        itemView.transform.localPosition = Vector3.zero;
        itemView.transform.localScale = Vector3.one;
        itemView.transform.localRotation = Quaternion.identity;

        SetEmptyView(false);
    }

    /// <summary>
    /// NGUI drag callback. Only the first drag event of a gesture starts a transaction, because
    /// later events see IsTransaction already set.
    /// </summary>
    protected virtual void OnDrag(Vector2 delta)
    {
        if (CanStartTransaction())
        {
            if (!MainMenu.Inventory.StorageTransaction.IsTransaction)
            {
                UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
                StartTransaction();
            }
        }
    }

    protected abstract bool CanStartTransaction();

    protected abstract void StartTransaction();

    protected virtual void OnDrop(GameObject go)
    {
        EndTransaction();
    }

    protected abstract void EndTransaction();

    /// <summary>
    /// If a drop has already ended the transaction, IsTransaction is false here and nothing
    /// happens; otherwise nothing ended it, so it is cancelled.
    /// </summary>
    protected virtual void OnDragEnd()
    {
        if (MainMenu.Inventory.StorageTransaction.IsTransaction)
        {
            MainMenu.Inventory.StorageTransaction.Cancel();
        }
    }
}
