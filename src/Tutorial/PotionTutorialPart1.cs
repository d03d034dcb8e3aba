/*
 * Tutorial step that puts a health potion into slot Bottle1 and then starts the mission picked in
 * the mission details popup. The constructor reads the mission id once. DoWork first looks for a
 * health potion already equipped in any slot; failing that, it takes the first health potion in
 * the inventory. Each equip request reports back through PotionEquipedCallback, which stores the
 * reply in serverAnswer, and DoWork polls that field. The potion tutorial is marked finished only
 * on a successful reply, but the mission starts in every case.
 */
using System;
using System.Collections;
using Common.States;
using Connection;
using UnityEngine;

namespace Tutorial
{
    public class PotionTutorialPart1 : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        private ConnectionHandlerContext serverAnswer;
        private readonly string MissionIdToStart;

        public PotionTutorialPart1(MainMenuTutorial context) : base(context)
        {
            // Read at construction; DoWork starts this mission even when no potion could be
            // equipped.
            MissionIdToStart = NavigationPanel.Instance.PanelTierMap.MissionDetailsPopup.SelectedMissionId;
        }

        public override IEnumerator DoWork()
        {
            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorInventoryPot", String.Empty, 0);

            bool potionAlreadyEquipped = false;

            // Walks every PotionSlotType value except None.
            foreach (EquipmentSlot.PotionSlotType slot in Enum.GetValues(typeof(EquipmentSlot.PotionSlotType)))
            {
                if (slot == EquipmentSlot.PotionSlotType.None)
                    continue;

                var potionInfo = PlayerInfo.ActiveHero.GetEquippedPotionInfo(slot);
                if (potionInfo != null && potionInfo.PotionData.Type == PotionItemData.PotionType.Health)
                {
                    // A health potion equipped in any slot, Bottle1 included, is sent to Bottle1
                    // again.
                    ConnectionManager.Instance.EquipPotion(
                        new EquipPotionContext(potionInfo.PotionData.ItemId, EquipmentSlot.PotionSlotType.Bottle1,
                            PotionEquipedCallback));
                    // Waits until PotionEquipedCallback has stored the server reply.
                    yield return WaitCondition.While(() => serverAnswer == null);
                    potionAlreadyEquipped = true;
                    break;
                }
            }

            PotionItem potion = null;

            // The inventory is searched only when no health potion is equipped, and the first
            // match wins.
            if (!potionAlreadyEquipped)
            {
                foreach (var item in PlayerInfo.Inventory.Items)
                {
                    var candidate = item as PotionItem;

                    if (candidate != null && candidate.PotionData.Type == PotionItemData.PotionType.Health)
                    {
                        potion = candidate;
                        break;
                    }
                }
            }

            // Only logs; the method goes on and still starts the mission.
            if (potion == null && !potionAlreadyEquipped)
            {
                Debug.LogError("Tutorial for potion not started, because not found potion on player.");
            }

            // When CanEquipPotion refuses, no request is sent and serverAnswer stays null.
            if (potion != null && PlayerInfo.ActiveHero.CanEquipPotion(potion.PotionData.ItemId))
            {
                ConnectionManager.Instance.EquipPotion(
                    new EquipPotionContext(potion.PotionData.ItemId, EquipmentSlot.PotionSlotType.Bottle1,
                        PotionEquipedCallback));
                yield return WaitCondition.While(() => serverAnswer == null);
            }


            // A null reply (nothing sent) or a failed one skips FinishTutorial, so the potion
            // tutorial is not recorded as passed.
            if (serverAnswer != null && serverAnswer.Success)
            {
                yield return FinishTutorial(MenuTotorials.Potion);
            }

            NavigationPanel.Instance.PanelTierMap.MissionDetailsPopup.StartMissionImmediately(MissionIdToStart);
            NextGameState = new EmptyState();
        }


        public override void Start()
        {
        }

        public override void Cleanup()
        {
        }

        /// <summary>
        /// Stores any reply, success or not, so the waits in DoWork end; only failures are logged.
        /// </summary>
        private void PotionEquipedCallback(ConnectionHandlerContext answer)
        {
            serverAnswer = answer;
            if (!answer.Success)
            {
                Debug.LogError(String.Format("can't equip potion! server return error: {0}", answer.ErrorCode));
            }
        }
    }
}
