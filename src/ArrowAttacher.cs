/*
 * Caps how many arrow operations stay attached to a unit in each group. Attach adds an operation
 * to the wood or electric list. Each Update first drops finished entries, then skips and removes
 * the oldest entry if a list is still over its cap. Only one entry is evicted per list per frame,
 * so a burst of attachments is trimmed over several frames. AttachedArrowContext carries a stuck
 * arrow's rotation, flying direction and the bone it sits on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Operations;
using UnityBone;
using UnityEngine;

public class ArrowAttacher : MonoBehaviourExt
{
    public enum ArrowGroup
    {
        Usual,
        Electric
    }

    public int MaxWoodArrowAttached = 5;
    private const int MaxElectricArrowAttached = 1;

    private readonly List<IUserOperationControl> attachedWoodControl = new List<IUserOperationControl>();

    private readonly List<IUserOperationControl> attachedElectricControl = new List<IUserOperationControl>();

    protected void Update()
    {
        RemoveOverflowArrows(attachedWoodControl, MaxWoodArrowAttached);
        RemoveOverflowArrows(attachedElectricControl, MaxElectricArrowAttached);
    }

    private void RemoveOverflowArrows(List<IUserOperationControl> controls, int maxCount)
    {
        if (controls == null) return;

        controls.RemoveAll(x => x.Finished);
        if (controls.Count <= maxCount) return;

        // Index 0 holds the earliest entry added, so the oldest arrow is skipped first. For
        // example, with a cap of 5 and 7 live entries, two frames each evict one.
        var removedControlElement = controls[0];
        removedControlElement.Skip();
        controls.RemoveAt(0);
    }

    public void Attach(OperationControl arrowController, ArrowGroup group)
    {
        switch (group)
        {
            case ArrowGroup.Usual:
                attachedWoodControl.Add(arrowController);
                break;
            case ArrowGroup.Electric:
                attachedElectricControl.Add(arrowController);
                break;
            default:
                Debug.LogError("Unknown arrows group to attach: '" + group + "'!");
                break;
        }
    }
}

public abstract class AttachedArrowContext
{
    public Bone Bone;
    public readonly float FlyingDirection;
    public readonly Quaternion Rotation;

    protected AttachedArrowContext(Quaternion rotation, float flyingDirection)
    {
        FlyingDirection = flyingDirection;
        Rotation = rotation;
    }
}

public class WoodAttachedArrowContext : AttachedArrowContext
{
    public WoodAttachedArrowContext(Quaternion rotation, float flyingDirection) : base(rotation, flyingDirection)
    {
    }
}
