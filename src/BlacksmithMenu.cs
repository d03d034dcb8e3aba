/*
 * Serves as the blacksmith's entry screen. It shows the localized header and logs the screen visit
 * after the base container is shown. Four select handlers each switch the shared blacksmith panel
 * to the upgrade, disassemble, merge-resources or inherit-items container. It keeps no item table
 * of its own, so it hides the table and ignores selection by guid.
 */
using Connection;
using CymeVik;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;

public class BlacksmithMenu : BlacksmithContainer
{
    //===================================    Properties    ====================================//

    public override string ContainerName
    {
        get { return Localization.LocalizedString("UI_BLACKSMITH_SCREEN_HEADER"); }
    }

    //======================================    Events    =====================================//

    public override void Show(Common.Operations.IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        base.Show(startAnimationControl, table, selectedItemInfo);
        ConnectionManager.Instance.LogScreen("BlacksmithMenu");
    }

    //======================================    Events    =====================================//

    public void UpgradeItemSelect()
    {
        // Goes through the NavigationPanel singleton, so the switch acts on the blacksmith panel
        // that it holds rather than on this instance.
        NavigationPanel.Instance.BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.Upgrade);
    }

    public void DisassembleItemSelect()
    {
        NavigationPanel.Instance.BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.Disassemble);
    }

    public void MergeResourcesSelect()
    {
        NavigationPanel.Instance.BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.MergeResources);
    }

    public void InheritItemsSelect()
    {
        NavigationPanel.Instance.BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.InheritItems);
    }

    //===================================    Protected   ======================================//

    protected override void InitTable()
    {
        // Hides the table handed in through Show instead of filling it, since this screen lists no
        // items.
        Table.gameObject.SetActive(false);
    }

    //===================================      Public    ======================================//

    public override void SelectItemWithGuid(int itemGuid)
    {
        //nothing
    }
}
