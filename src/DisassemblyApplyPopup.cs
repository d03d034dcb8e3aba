/*
 * Runs the disassembly result popup. Show sends the disassemble request for the item and hides all
 * reward slots and chests. The answer stores the session id and the rewards, fills the slots with
 * a shuffled copy, and starts an animation that reveals the rewards, turns them into chests and
 * slides the outer chests to the middle and back. Each chest click reveals the next reward in the
 * server's order, whichever chest is picked, and after the first pick a reroll may ask the server
 * for one more. Closing, including after any error, calls the handler given in the context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CymeVik;
using Common.States;
using Connection;
using UnityEngine;
using Common.Operations;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;

/// <summary>
/// Carries the item to disassemble and the handler that the popup calls when it closes.
/// </summary>
public class DisassemblyApplyContext
{
    public readonly EquipmentItem DisassembleItem;
    public readonly Action DisassemblyApplyPopupHandler;

    public DisassemblyApplyContext(EquipmentItem disassembleItem, Action disassemblyApplyPopupHandler)
    {
        DisassembleItem = disassembleItem;
        DisassemblyApplyPopupHandler = disassemblyApplyPopupHandler;
    }
}

public class DisassemblyApplyPopup : ModalWindow<DisassemblyApplyContext>, IItemStorage
{
    private List<ItemsDB.RewardItemInfo> rewardsReal = new List<ItemsDB.RewardItemInfo>();
    private List<ItemsDB.RewardItemInfo> rewardsVisible = new List<ItemsDB.RewardItemInfo>();

    /// <summary>
    /// Index into rewardsReal of the reward now revealed. It is -1 until the first chest is opened,
    /// and once it is 0 or more, GetData returns that reward for every slot.
    /// </summary>
    private int countSelectReward;
    /// <summary>
    /// True only while a chest click is accepted: after the intro animation and after a successful
    /// reroll.
    /// </summary>
    private bool waitChestSelect;
    private int selectedChestIndex;
    private string sessionId;
    private Action closeHandler;

    public GameObject OkButton;
    public GameObject RerollButton;
    public UILabel RerollCostLabel;


    public List<RewardInfoSlot> ItemSlots;
    public List<GameObject> Chests;
    public List<GameObject> Questions;

    //======================================    Events    =====================================//

    public override void Show(DisassemblyApplyContext context)
    {
        base.Show(context);

        ConnectionManager.Instance.DisassembleItem(new DisassembleItemContext(context.DisassembleItem.ItemGuid, DisassembleAnswerHandler));

        closeHandler = context.DisassemblyApplyPopupHandler;
        countSelectReward = -1;
        waitChestSelect = false;
        for (int i = 0; i < ItemSlots.Count; i++)
        {
            ItemSlots[i].Init(new RewardInfoSlotAdapter(), i);
            ItemSlots[i].gameObject.SetActive(false);
            Chests[i].SetActive(false);
        }

        OkButton.SetActive(false);
        RerollButton.SetActive(false);
        RerollCostLabel.text = string.Format(Localization.LocalizedString("UI_BLACKSMITH_DISASSEMBLE_POPUP_GET_1_MORE_BUTTON"), ItemsDB.GetDisassembleSettings().ExtraSuckCrystalsCost);

        
    }

    private void DisassembleAnswerHandler(ConnectionHandlerContext answer)
    {
        var disAnswer = answer as DisassembleItemContext;
        if (disAnswer != null && answer.Success)
        {
            ConnectionManager.Instance.LogEvent("MainMenu", "DisassembleItem");
            sessionId = disAnswer.DisassembleGuid;
            rewardsReal = new List<ItemsDB.RewardItemInfo>(disAnswer.RewardsSacks);
            // The shuffled list is used only for the intro display; the reward a chest gives is
            // taken from rewardsReal in order.
            rewardsVisible = ShuffleItems(rewardsReal);
            for (int i = 0; i < ItemSlots.Count; i++)
            {
                // Indexes rewardsVisible by slot, so the answer needs at least as many rewards as
                // there are slots.
                ItemSlots[i].Init(new RewardInfoSlotAdapter(rewardsVisible[i]));
            }
            RecursiveEnumerator recEnum = new RecursiveEnumerator(StartShowAnimation());
            StartCoroutine(recEnum.Engine());
        }
        else
        {
            ProccessError(answer.ErrorCode);
        }
    }

    private List<TType> ShuffleItems<TType>(IEnumerable<TType> sourceList)
    {
        List<TType> remaining = new List<TType>();
        foreach (var item in sourceList)
        {
            remaining.Add(item);
        }

        List<TType> result = new List<TType>();
        // Each step picks a random remaining element, without replacement. With 3 items, Range
        // draws from 0..2, then 0..1, then 0, because the int overload excludes its upper bound.
        for (int count = remaining.Count, i = 0; i < count; i++)
        {
            int rand = UnityEngine.Random.Range(0, remaining.Count);
            result.Add(remaining[rand]);
            remaining.RemoveAt(rand);
        }

        return result ;
    }

    private IEnumerator StartShowAnimation()
    {
        foreach (var question in Questions)
        {
            question.SetActive(false);
        }

        foreach (var itemSlot in ItemSlots)
        {
            itemSlot.gameObject.SetActive(true);
            yield return WaitSecond.Wait(0.2f);
        }

        yield return WaitSecond.Wait(0.8f);

        
        for (int i = 0; i < ItemSlots.Count; i++)
        {
            ItemSlots[i].gameObject.SetActive(false);
            Chests[i].SetActive(true);
            yield return WaitSecond.Wait(0.2f);
        }

        // Uses chests 0, 1 and 2, so at least three chests are needed. The outer two move onto the
        // middle chest's x and back.
        var pos1x = Chests[0].transform.localPosition.x;
        var pos2x = Chests[1].transform.localPosition.x;
        var pos3x = Chests[2].transform.localPosition.x;
        IEnumerator enum1 = MoveChest(Chests[0], pos1x, pos2x, 1.5f);
        IEnumerator enum3 = MoveChest(Chests[2], pos3x, pos2x, 1.5f);
        bool oneOrOtherWorked = true;
        // Both moves advance once per frame until both have ended. The WaitForFixedUpdate values
        // they yield are discarded here, so their pace comes only from real time.
        while (oneOrOtherWorked)
        {
            oneOrOtherWorked = enum3.MoveNext();
            oneOrOtherWorked |= enum1.MoveNext();
            yield return 0;
        }

        foreach (var question in Questions)
        {
            question.SetActive(true);
        }
        yield return WaitSecond.Wait(0.2f);

        enum1 = MoveChest(Chests[0], pos2x, pos1x, 1.5f);
        enum3 = MoveChest(Chests[2], pos2x, pos3x, 1.5f);
        oneOrOtherWorked = true;
        while (oneOrOtherWorked)
        {
            oneOrOtherWorked = enum3.MoveNext();
            oneOrOtherWorked |= enum1.MoveNext();
            yield return 0;
        }

        // Chest clicks are accepted only from this point on.
        waitChestSelect = true;
    }

    private IEnumerator MoveChest(GameObject obj, float xStart, float xEnd, float animTime)
    {
        Vector3 position = obj.transform.localPosition;
        float timeElapsed = 0f;
        float startTime = Time.realtimeSinceStartup;
        while (timeElapsed < animTime)
        {
            yield return new WaitForFixedUpdate();

            // Uses real time, so the slide ignores time scale. For example, animTime 1.5 with 0.75
            // s elapsed gives lerpT 0.5, halfway between xStart and xEnd.
            var timeDelta = Time.realtimeSinceStartup - startTime;
            startTime += timeDelta;
            timeElapsed += timeDelta;

            var lerpT = Mathf.InverseLerp(0f, animTime, timeElapsed);

            position.x = Mathf.Lerp(xStart, xEnd, lerpT);
            
            obj.transform.localPosition = position;
        }

        // Sets the end position even when the loop never ran, as with an animTime of 0 or less.
        position.x = xEnd;
        obj.transform.localPosition = position;
    }

    //=====================    IItemStorage    =======================

    public void Select(int slotIndex)
    {}

    public void Unselect(int slotIndex)
    {}

    public bool IsSelect(int slotIndex)
    {
        return false;
    }

    public object GetData(int slotIndex)
    {
        if (countSelectReward >= 0)
            return rewardsReal[countSelectReward];

        if (rewardsVisible == null)
            return null;
        
        if (slotIndex < rewardsVisible.Count)
            return rewardsVisible[slotIndex];

        return null;
    }

    private IEnumerator OpenChest(int index)
    {

        selectedChestIndex = index;
        Chests[index].SetActive(false);
        yield return WaitSecond.Wait(0.3f);

        ItemSlots[index].gameObject.SetActive(true);
        yield return WaitSecond.Wait(1f);

        // The reroll offer appears only after the first chest, while countSelectReward is 0.
        if (countSelectReward == 0)
        {
            RerollButton.SetActive(true);
        }

        OkButton.SetActive(true);
    }

    public void RerollButtonClick()
    {
        ItemSlots[selectedChestIndex].gameObject.SetActive(false);
        RerollButton.SetActive(false);
        OkButton.SetActive(false);
        // The session id from the disassemble answer ties this extra request to that disassembly.
        ConnectionManager.Instance.DissassembleItemExtraSuck(new DissassembleItemExtraSuckContext(sessionId, RerollHandler));
    }

    private void RerollHandler(ConnectionHandlerContext answer)
    {
        if (!answer.Success)
        {
            ProccessError(answer.ErrorCode);
            return;
        }

        ConnectionManager.Instance.LogEvent("MainMenu", "DisassembleOnceAgain");

        // The answer's content is not read. Reopening chest selection lets the next click reveal
        // rewardsReal at the next index.
        waitChestSelect = true;
    }

    public override void Close()
    {
        base.Close();
        if (closeHandler != null)
        {
            closeHandler();
        }
    }

    public void ChestSelect(GameObject chestObject)
    {
        if (!waitChestSelect)
            return;
        // The first click moves -1 to 0, and a click after a reroll moves it to 1. All slots get
        // that reward, so the opened chest's slot shows it.
        countSelectReward++;
        for (int i = 0; i < ItemSlots.Count; i++)
        {
            ItemSlots[i].Init(new RewardInfoSlotAdapter(rewardsReal[countSelectReward]));
        }
        waitChestSelect = false;
        OkButton.SetActive(false);
        RerollButton.SetActive(false);

        for (int i = 0; i < Chests.Count; i++)
        {
            if (chestObject == Chests[i])
            {
                StartCoroutine(OpenChest(i));
                break;
            }
        }
    }

    protected void ProccessError(ErrorCode errorCode)
    {
        // Any error closes the popup, which also calls the close handler.
        Debug.LogError("" + errorCode);
        Close();
    }
}
