/*
 * Switches the blacksmith screen between its sub-containers (menu, upgrade, disassemble, merge
 * resources, inherit), showing one at a time. SwitchContainer only records a request. Update
 * starts the SwitchContainerInternal coroutine when a request is pending and no transition is
 * running. The coroutine hides the current container and waits for its operation to finish, then
 * shows the new one, waits again, and selects the requested item. Back returns to the menu, or
 * leaves for the tier map when the menu is already showing.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using Common.Operations;
using MainMenu.Inventory;

public class MainMenuBlacksmithPanel : MainMenuPanelBase
{
	public enum ContainerType
	{
		None,
		Menu,
		Upgrade,
		Disassemble,
		MergeResources,
		InheritItems
	};
	
	public MainMenuBlacksmithPanel.ContainerType MenuType
	{
		get { return curContainerType; }
	}
	
	private BlacksmithContainer curContainer = null;
	private MainMenuBlacksmithPanel.ContainerType curContainerType = ContainerType.None;
	/// <summary>
	/// Pending switch request, where None means nothing is queued. Only the newest request is kept,
	/// together with itemForSwitch.
	/// </summary>
	private MainMenuBlacksmithPanel.ContainerType typeForSwitch = ContainerType.None;
	private bool inSwitchTransition = false;
	private int itemForSwitch = -1;
	
	public BlacksmithMenu Menu;
	public BlacksmithUpgrade UpgradeItem;
	public BlacksmithDisassemble DisassembleItem;
	public BlacksmithMergeResources MergeResources;
	public BlacksmithInherit InheritItems;

	public MainMenu.ItemsEnumerable.ItemTable ItemsTable;
	public MainMenu.Inventory.SelectedItemInfo SelectedItemInfoContainer;
	
	public UILabel ScreenNameLabel;
	
	protected void Update()
	{
		// The flag keeps a second coroutine from starting while one is running; without it, every
		// frame of a transition would start another.
		if (typeForSwitch != ContainerType.None && inSwitchTransition == false)
			StartCoroutine(SwitchContainerInternal(typeForSwitch, itemForSwitch));
	}
	
	public override void Show()
	{
		base.Show();
			
		SwitchContainer(ContainerType.Menu, -1);
	}
	
	public void OnBackButtonClick()
	{
		if (curContainer!=null && curContainerType != ContainerType.Menu && curContainerType != ContainerType.None)
			SwitchContainer(ContainerType.Menu, -1);
		else
			NavigationPanel.Instance.ShowTierMap();
	}
	
	public void SwitchContainer(ContainerType type, int itemToUseGuid = -1)
	{
		typeForSwitch = type;
		itemForSwitch = itemToUseGuid;
	}
		
	private System.Collections.IEnumerator SwitchContainerInternal(
		ContainerType type, int itemToUseGuid)
	{
		inSwitchTransition = true;
		
		if (curContainer != null)
		{
			OperationControl hideControl = OperationsManager.GetNew();
			curContainer.Hide(hideControl);

			// Polls once per frame until the current container reports that its hide operation has
			// finished.
			while (hideControl.Finished == false)
				yield return 0;
		}
				
		OperationControl showControl = OperationsManager.GetNew();
		curContainer = GetContainer(type);
		ScreenNameLabel.text = curContainer.ContainerName;
		curContainer.Show(showControl, ItemsTable, SelectedItemInfoContainer);

		while (showControl.Finished == false)
			yield return 0;

		// Item selection waits until the show operation has finished.
		curContainer.SelectItemWithGuid(itemToUseGuid);		
		inSwitchTransition = false;
		curContainerType = type;
		// Clears the request only if it is still the one just served. A different request made
		// during the transition stays queued, and Update starts it on the next frame.
		if (typeForSwitch == type && itemForSwitch == itemToUseGuid)
			typeForSwitch = ContainerType.None;
	}
		
	private BlacksmithContainer GetContainer(ContainerType type)
	{
		switch(type)
		{
			case ContainerType.Menu:
				return Menu;
			case ContainerType.Upgrade:
				return UpgradeItem;
			case ContainerType.Disassemble:
				return DisassembleItem;
			case ContainerType.MergeResources:
				return MergeResources;
			case ContainerType.InheritItems:
				return InheritItems;
			default:
				Debug.LogError(string.Format("Get Blacksmith Container: Not suitable type: {0}", type));
				return null;
		}
	}
}
