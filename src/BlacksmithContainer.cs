using Common.Operations;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;

/// <summary>
/// One screen of the blacksmith panel. The panel hands every container the shared item table and
/// details panel on Show, and waits for the given operation before it goes on.
/// </summary>
public abstract class BlacksmithContainer : MonoBehaviourExt
{
    protected ItemTable Table { get; private set; }

    protected SelectedItemInfo SelectedItemInfo { get; private set; }

    /// <summary>
    /// Localized caption the panel shows while this container is open.
    /// </summary>
    public abstract string ContainerName { get; }

    public virtual void Show(IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        Table = table;
        SelectedItemInfo = selectedItemInfo;

        gameObject.SetActive(true);
        InitTable();

        startAnimationControl.OnOperationEnd();
    }

    public virtual void Hide(IExecutorOperationControl hideAnimationControl)
    {
        gameObject.SetActive(false);

        hideAnimationControl.OnOperationEnd();
    }

    /// <summary>
    /// Fills the shared table with what this container works on.
    /// </summary>
    protected abstract void InitTable();

    /// <summary>
    /// Selects the item with the guid, if this container offers it; -1 selects nothing.
    /// </summary>
    public abstract void SelectItemWithGuid(int itemGuid);
}
