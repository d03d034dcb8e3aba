using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statuses of one unit. A status given to AttachStatus is checked against the present ones at
/// once, but starts, and changes stats, from the next UpdateStatuses.
/// </summary>
public class CharacterStatusContainer
{
    private readonly BaseUnitController owner;
    private readonly List<CharacterStatusBase> statuses = new List<CharacterStatusBase>();
    private readonly List<CharacterStatusBase> pendingStatuses = new List<CharacterStatusBase>();

    public CharacterStatusContainer()
    {
    }

    public CharacterStatusContainer(BaseUnitController owner)
    {
        this.owner = owner;
    }

    public void AttachStatus(CharacterStatusBase status)
    {
        if (status == null)
            return;

        var toRemove = new List<CharacterStatusBase>();
        foreach (var oldStatus in AllStatuses())
        {
            bool removeOld;
            if (!status.CheckCanBeAppliedWith(oldStatus, out removeOld))
                return;
            if (removeOld)
                toRemove.Add(oldStatus);
        }

        foreach (var oldStatus in toRemove)
        {
            RemoveStatus(oldStatus);
        }

        status.SetOwner(owner);
        pendingStatuses.Add(status);
    }

    /// <summary>
    /// Starts the statuses attached since the last call and updates the others with this frame's
    /// time, stopping those that are over.
    /// </summary>
    public void UpdateStatuses()
    {
        var updated = new List<CharacterStatusBase>(statuses);

        var started = new List<CharacterStatusBase>(pendingStatuses);
        pendingStatuses.Clear();
        foreach (var status in started)
        {
            statuses.Add(status);
            status.Start();
        }

        foreach (var status in updated)
        {
            // A status removed by another one during this pass is skipped.
            if (statuses.Contains(status) && status.Update(Time.deltaTime))
            {
                RemoveStatus(status);
            }
        }
    }

    public void RemoveStatus(CharacterStatusBase status)
    {
        if (pendingStatuses.Remove(status))
            return;

        if (statuses.Remove(status))
        {
            status.Stop();
        }
    }

    public void RemoveStatusesOfGroup(UnitStatusGroup groups)
    {
        pendingStatuses.RemoveAll(status => (status.Groups & groups) != 0);
        foreach (var status in new List<CharacterStatusBase>(statuses))
        {
            if ((status.Groups & groups) != 0)
            {
                RemoveStatus(status);
            }
        }
    }

    public void ClearAllStatuses()
    {
        pendingStatuses.Clear();
        foreach (var status in new List<CharacterStatusBase>(statuses))
        {
            RemoveStatus(status);
        }
    }

    /// <summary>
    /// Statuses with a lifetime end with the unit; endless ones (boosts, debuffs of the whole
    /// mission) stay for a revive.
    /// </summary>
    public void ClearStatusesOnDeath()
    {
        pendingStatuses.RemoveAll(status => !status.IsEndless);
        foreach (var status in new List<CharacterStatusBase>(statuses))
        {
            if (!status.IsEndless)
            {
                RemoveStatus(status);
            }
        }
    }

    /// <summary>
    /// Every status is asked; the attack deals its own damage only if none refuses.
    /// </summary>
    public bool BeforeRegularAttack(bool isCritical)
    {
        var result = true;
        foreach (var status in new List<CharacterStatusBase>(statuses))
        {
            result &= status.BeforeRegularAttack(isCritical);
        }
        return result;
    }

    /// <summary>
    /// Applies the summed modifiers of all statuses to stat values indexed by StatId: adds are
    /// summed and multipliers multiplied, then each stat becomes (value + add) * mul.
    /// </summary>
    public void ApplyStatModifiers(ref List<float> stats)
    {
        var modifiers = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();
        foreach (var status in statuses)
        {
            status.CollectStatModifiers(modifiers);
        }

        foreach (var modifier in modifiers)
        {
            var index = (int)modifier.Key;
            stats[index] = (stats[index] + modifier.Value.add) * modifier.Value.mul;
        }
    }

    private IEnumerable<CharacterStatusBase> AllStatuses()
    {
        foreach (var status in statuses)
            yield return status;
        foreach (var status in pendingStatuses)
            yield return status;
    }
}
