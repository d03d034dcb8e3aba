/*
 * Opens a chest locally. After the simulated delay it looks up the inventory item the request
 * names and, if that item is a chest, removes it and rolls its contents. Each rolled entry is
 * turned into a reward and added to the inventory, and then the player is saved. Every rolled
 * reward is reported in RewardItems, including rewards that produce no inventory item.
 */
using System.Collections;
using System.Collections.Generic;

namespace ConnectionLayer.ConnectionLocal
{
    public class OpenChestHandler : CoroutineHandler<Connection.OpenChestContext>
	{
		#region overrides

		protected override IEnumerator Process(Connection.OpenChestContext context)
		{
			yield return LocalConnection.EmulateConnectionLatency();

			var invItem = Helpers.GetInventoryItemForOperation(context);
			// The request stops with whatever error code the lookup left, and the player is not
			// saved.
			if (invItem == null || context.ErrorCode != Connection.ErrorCode.Success)
			{
				yield break;
			}

			var chestItem = invItem as ChestItem;
			if (chestItem == null)
			{
				context.ErrorCode = Connection.ErrorCode.UnknownId;
				yield break;
			}

			// Remove chest from inventory
			PlayerInfo.Inventory.HACK_RemoveItem(chestItem);

			// Roll chest rewards
			var chestItemData = chestItem.Data as ChestItemData;
			var items = Helpers.RollChestItems(chestItemData);
			context.RewardItems = new List<ItemsDB.RewardItemInfo>();
			for (int itemIdx = 0, itemsCount = items.Count; itemIdx < itemsCount; itemIdx++)
			{
				// Each rolled entry is resolved again into a concrete reward before it is reported
				// and created.
				var rewardInfo = Helpers.RollRewardItem(items[itemIdx]);
				context.RewardItems.Add(rewardInfo);
				var item = Helpers.CreateRewardItem(rewardInfo);
				if (item != null)
					PlayerInfo.Inventory.HACK_AddItem(item);
			}

			// Save player
			LocalConnection.SavePlayerLocal();
			context.Success = true;
		}

        #endregion
	}
}
