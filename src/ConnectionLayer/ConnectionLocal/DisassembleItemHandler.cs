/*
 * Disassembles an equipment item locally into three reward sacks, drawn by weighted random choice
 * from the configured reward categories. Each draw removes its category, so each sack comes from a
 * different category. The first sack goes into the inventory at once. The second is stored in
 * LocalConnection.LastDisassemblySacks, where the extra-sack purchase handler can find it by
 * DisassembleGuid. The item is removed only after all three sacks exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Connection;
using static ItemsDB;
using System.Xml.Serialization;
using ConnectionLayer.ConnectionLocal;
using System;

namespace ConnectionLayer.ConnectionLocal
{
    /// <summary>
    /// Holds the extra sack kept back from the most recent disassembly, keyed by the id returned to
    /// the client.
    /// </summary>
    public class LastDisassemblySack
    {
        public string DisassembleGuid;
        public RewardItemInfo SecondSackReward;
    }

    public class DisassembleItemHandler : CoroutineHandler<DisassembleItemContext>
    {
        protected override IEnumerator Process(DisassembleItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            // Any earlier pending extra sack is dropped first, so it cannot be claimed after this
            // request, even if this request fails.
            LocalConnection.LastDisassemblySacks = null;

            EquipmentItem disassemblingItem = Helpers.GetEquipmentItemForOperation(context, true, false);

            // Any failure from the helper is reported as UnknownId, replacing whatever error it
            // set.
            if (disassemblingItem == null || context.ErrorCode != ErrorCode.None)
            {
                context.ErrorCode = ErrorCode.UnknownId;
                yield break;
            }

            DisassembleSettings settings = ItemsDB.GetDisassembleSettings();

            context.RewardsSacks = new List<RewardItemInfo>(3);

            // The chance table is copied so that the draws below can remove categories without
            // changing the shared settings.
            Dictionary<string, DisassembleSettings.RewardInfo> possibleRewards =
                new Dictionary<string, DisassembleSettings.RewardInfo>(settings.RewardsChances);

            // The loop stops after three sacks or when no categories are left. Fewer than three
            // categories therefore ends in the count check below.
            while (possibleRewards.Count > 0 && context.RewardsSacks.Count < 3)
            {
                float weight = 0.0f;
                foreach (var reward in possibleRewards)
                {
                    weight += reward.Value.Chance;
                }

                // Weighted pick example: chances A=1 and B=3 give a total of 4. A roll of 2.5
                // becomes 1.5 after A and -1.5 after B, so B is chosen.
                weight = UnityEngine.Random.Range(0.0f, weight);
                foreach (var reward in possibleRewards)
                {
                    weight -= reward.Value.Chance;
                    if (weight <= 0)
                    {
                        RewardItemInfo info = Helpers.RollDisassembleRewardItem(reward.Key, reward.Value, settings, disassemblingItem);
                        if (info != null)
                        {
                            context.RewardsSacks.Add(info);
                        }
                        // The category is removed even when rolling its item returns null. A
                        // failed roll still uses up that category.
                        possibleRewards.Remove(reward.Key);
                        break;
                    }
                }

                // A positive remainder after visiting every entry means no category was picked,
                // and the operation stops before the inventory is touched.
                if (weight > 0)
                {
                    Debug.LogError("Something goes wrong: internal error while disassembling item!");
                    context.ErrorCode = ErrorCode.InternalError;
                    yield break;
                }
            }

            if (context.RewardsSacks.Count != 3)
            {
                Debug.LogError("Something goes wrong: can't generate enough sacks while disassembling item! (have only " + context.RewardsSacks.Count + ")");
                context.ErrorCode = ErrorCode.InternalError;
                yield break;
            }

            // The first sack is granted here. The third is only reported back through
            // context.RewardsSacks.
            PlayerInfo.Inventory.HACK_RemoveItem(disassemblingItem);
            PlayerInfo.Inventory.HACK_AddItem(Helpers.CreateRewardItem(context.RewardsSacks[0]));

            LocalConnection.LastDisassemblySacks = new LastDisassemblySack()
            {
                DisassembleGuid = new System.Guid().ToString(),
                SecondSackReward = context.RewardsSacks[1]
            };

            LocalConnection.SavePlayerLocal();

            // The client must echo this id to buy the stored second sack.
            context.DisassembleGuid = LocalConnection.LastDisassemblySacks.DisassembleGuid;
            context.Success = true;
        }
    }
}
