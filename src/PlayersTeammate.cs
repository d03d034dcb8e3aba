/*
 * Assigns enemies registered around a teammate to positional slots and smooths each enemy's target
 * position toward its slot. Enemies join one of three squads through AddSquadMember, which needs
 * Awake to have created the squad lists. UpdateSquadAI first filters each squad's slots against
 * the teammate's NavMesh areas. It then keeps members already at their slot, matches the rest by
 * squared distance, and sends leftovers to wait slots; anyone still unplaced targets its own
 * position. GetDesiredPosition returns the smoothed target, which updateDesiredPositions moves
 * toward the slot at a capped speed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PlayersTeammate: BaseUnitController
{
    public enum SquadType { Melee = 0, MeleeBoss, Range, };
    /// <summary>
    /// A squared distance, about 0.71 units. Within it a member counts as being at its slot, and
    /// its desired position snaps onto the slot.
    /// </summary>
    private const float maxDesiredSlotOffsetSqr = 0.5f;
    /// <summary>
    /// Units per second that a member's desired position travels toward a newly assigned slot.
    /// </summary>
    private const float desiredPositionMoveSpeed = 6.0f;
    public PlayersTeammateSlots slotsHolder;
    /// <summary>
    /// Awake adds all three lists, so indexing by any SquadType before Awake throws
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<SquadType, List<SquadMember>> squads = new Dictionary<SquadType, List<SquadMember>>(2);

    private class SquadMember
    {
        public BaseEnemyController enemy;
        public Transform          desiredSlot;
        public Vector3            desiredPosition;

        public SquadMember(BaseEnemyController enemy_)
        {
            enemy = enemy_;
            // A new member targets the spot where it already stands until a slot is chosen.
            desiredPosition = enemy.Position;
        }
    };

    public void AddSquadMember(BaseEnemyController enemy, SquadType squadType)
    {
        // Adding the same enemy twice creates two members, and RemoveSquadMember removes only the
        // first match.
        squads[squadType].Add(new SquadMember(enemy));
    }
    public void RemoveSquadMember(BaseEnemyController enemy)
    {
        foreach (var pair in squads)
        {
            foreach (SquadMember member in pair.Value)
            {
                if (member.enemy == enemy)
                {
                    // Returning immediately after Remove stops the modified list from being
                    // enumerated again, which would throw.
                    pair.Value.Remove(member);
                    return;
                }
            }
        }
    }
    public Vector3 GetDesiredPosition(BaseEnemyController enemy)
    {
        foreach (var pair in squads)
        {
            foreach (SquadMember member in pair.Value)
            {
                if (member.enemy == enemy)
                {
                    return member.desiredPosition;
                }
            }
        }
        // An enemy that is not in any squad is told to stay where it is.
        return enemy.Position;
    }
    public Transform DEBUG_getDesiredSlot(BaseEnemyController enemy)
    {
        foreach (var pair in squads)
        {
            foreach (SquadMember member in pair.Value)
            {
                if (member.enemy == enemy)
                {
                    return member.desiredSlot;
                }
            }
        }
        return null;
    }
    public Transform DEBUG_getNearestSlot(BaseEnemyController enemy)
    {
        float distance = 0.0f;
        Transform nearestSlot = null;
        var slots = getSquadSlots(enemy.SquadType);
        foreach (Transform slot in slots)
        {
            float sqrDist = (slot.position - enemy.Position).sqrMagnitude;
            // Strict comparison, so on equal distances the first slot in the list wins.
            if (nearestSlot == null || distance > sqrDist)
            {
                nearestSlot = slot;
                distance = sqrDist;
            }
        }
        return nearestSlot;
    }
    public int GetSlotsCount(SquadType squadType)
    {
        return getSquadSlots(squadType).Count;
    }
    public int GetMembersCount(SquadType squadType)
    {
        return squads[squadType].Count;
    }
    protected override void Awake()
    {
        base.Awake();
        squads.Add(SquadType.Melee, new List<SquadMember>());
        squads.Add(SquadType.MeleeBoss, new List<SquadMember>());
        squads.Add(SquadType.Range, new List<SquadMember>());
    }
    protected void UpdateSquadAI()
    {
        // Squad slots are filled first. Leftover melee and range members then compete for their
        // wait slots, while leftover melee bosses go straight to the unplaced list.
        var unsortedMeleeMembers = updateSquad(squads[SquadType.Melee], removeObtrusiveSlots( getSquadSlots(SquadType.Melee) ));
        var unsortedMeleeBossMembers = updateSquad(squads[SquadType.MeleeBoss], removeObtrusiveSlots( getSquadSlots(SquadType.MeleeBoss) ));
        var unsortedRangeMembers = updateSquad(squads[SquadType.Range], removeObtrusiveSlots( getSquadSlots(SquadType.Range) ));

        var unsortedWaitMembers = new List<SquadMember>( unsortedMeleeBossMembers );
        unsortedWaitMembers.AddRange( updateSquad( unsortedMeleeMembers, removeObtrusiveSlots( slotsHolder.waitMeleeEnemySlots ) ) );
        unsortedWaitMembers.AddRange( updateSquad( unsortedRangeMembers, removeObtrusiveSlots( slotsHolder.waitRangeEnemySlots ) ) );

        foreach (var member in unsortedWaitMembers)
        {
            // Unplaced members lose any stale slot and target their own position, so they hold
            // still.
            member.desiredSlot = null;
            member.desiredPosition = member.enemy.Position;
        }

        // Runs after all assignments, so newly reassigned members start gliding this same frame.
        updateDesiredPositions();
    }
    private List<SquadMember> updateSquad(List<SquadMember> squadMembers, List<Transform> enemySlots)
    {
        // Copies are taken so that matched entries can be removed while the originals are
        // iterated.
        var unprocessedMembers = new List<SquadMember>(squadMembers);
        var unprocessedSlots = new List<Transform>(enemySlots);

        foreach (var member in squadMembers)
        {
            // A member keeps its slot only if the slot survived filtering and the enemy is already
            // within the snap radius. Otherwise the member re-enters matching, and its old slot
            // reference stays until it is replaced.
            if (member.desiredSlot != null && enemySlots.Contains(member.desiredSlot))
            {
                var offset = member.enemy.Position - member.desiredSlot.position;
                if (offset.sqrMagnitude < maxDesiredSlotOffsetSqr)
                {
                    member.desiredPosition = member.desiredSlot.position;
                    unprocessedSlots.Remove(member.desiredSlot);
                    unprocessedMembers.Remove(member);
                }
            }
        }

        // Pass 1: each slot goes to a member whose nearest slot it is. When several members share
        // it, the one for whom it is the smallest share of total distance wins. Slots nobody chose
        // wait for pass 2.
        var membersSlotsTable = buildMembersSlotsTable(unprocessedMembers, unprocessedSlots);
        var unprocessedSlotsNotFilled = new List<Transform>();
        foreach (var currentSlot in unprocessedSlots)
        {
            var nearestPair = pass1SelectMemberForSlot(currentSlot, membersSlotsTable);
            if (nearestPair != null)
            {
                // Only a member without a previous slot jumps straight to the new slot. A member
                // switching slots keeps its old desired position, and updateDesiredPositions
                // glides it over.
                if (nearestPair.member.desiredSlot == null)
                {
                    nearestPair.member.desiredPosition = currentSlot.position;
                }
                nearestPair.member.desiredSlot = currentSlot;
                unprocessedMembers.Remove(nearestPair.member);
                membersSlotsTable.Remove(nearestPair);
                removeSlotFromMembersSlotsTable(currentSlot, membersSlotsTable);
            }
            else
            {
                unprocessedSlotsNotFilled.Add(currentSlot);
            }
        }

        // Pass 2 repeatedly takes the smallest remaining member-to-slot distance across all
        // members. For example, if A's best is 4 and B's is 9, A is placed first, and then that
        // slot is struck from B's list before B's nearest is recomputed.
        while (unprocessedMembers.Count > 0 && unprocessedSlotsNotFilled.Count > 0)
        {
            // header consideration strategy
            MemberSlotsWeights  minSelectMSW = null;
            MemberSlotsWeights.Pair minSlotWeight = null;
            foreach (var cur_MSW in membersSlotsTable)
            {
                var nearestPair = cur_MSW.getNearest();
                if (minSlotWeight == null || minSlotWeight.weight > nearestPair.weight)
                {
                    minSlotWeight = nearestPair;
                    minSelectMSW = cur_MSW;
                }
            }
            if (minSelectMSW.member.desiredSlot == null)
            {
                minSelectMSW.member.desiredPosition = minSlotWeight.slot.position;
            }
            minSelectMSW.member.desiredSlot = minSlotWeight.slot;
            unprocessedSlotsNotFilled.Remove(minSlotWeight.slot);
            unprocessedMembers.Remove(minSelectMSW.member);
            membersSlotsTable.Remove(minSelectMSW);
            removeSlotFromMembersSlotsTable(minSlotWeight.slot, membersSlotsTable);
        }
        // Members still listed had no free slot in this group and are passed on to the next stage
        // by the caller.
        return unprocessedMembers;
    }
    List<Transform> removeObtrusiveSlots(List<Transform> allSlots)
    {
        var restSlots = new List<Transform>(allSlots.Count);
        // A slot is kept only if a NavMesh point within 0.5 units of it lies in one of the
        // teammate's area-mask areas.
        float maxDist = 0.5f;
        foreach (var slot in allSlots)
        {
            NavMeshHit navMeshHit;
            if (NavMesh.SamplePosition(slot.position, out navMeshHit, maxDist, navigator.areaMask))
            {
                restSlots.Add(slot);
            }
        }
        return restSlots;
    }
    List<MemberSlotsWeights>  buildMembersSlotsTable(List<SquadMember> unprocessedMembers, List<Transform> unprocessedSlots)
    {
        // Weights are squared distances. The normalized weight is each one divided by the member's
        // total over all slots: squared distances 1, 3 and 4 give 0.125, 0.375 and 0.5.
        var membersSlotsTable = new List<MemberSlotsWeights>(unprocessedMembers.Count);
        foreach (var member in unprocessedMembers)
        {
            var memberWeight = new MemberSlotsWeights();
            memberWeight.member = member;
            memberWeight.totalDistance = 0.0f;
            memberWeight.slotsWeights = new List<MemberSlotsWeights.Pair>(unprocessedSlots.Count);
            var memberPos = member.enemy.Position;
            foreach (var slot in unprocessedSlots)
            {
                var sqrDist = (slot.position - memberPos).sqrMagnitude;
                memberWeight.totalDistance += sqrDist;
                memberWeight.slotsWeights.Add( new MemberSlotsWeights.Pair(slot, sqrDist, 0.0f) );
                if (memberWeight.nearestSlot == null || memberWeight.nearestSlot.weight > sqrDist)
                {
                    // nearestSlot is a separate Pair from the matching entry in slotsWeights, and
                    // get checks nearestSlot first.
                    memberWeight.nearestSlot = new  MemberSlotsWeights.Pair(slot, sqrDist, 0.0f);
                }
            }
            foreach (var slotPair in memberWeight.slotsWeights)
            {
                slotPair.normalizedWeight = slotPair.weight / memberWeight.totalDistance;
            }
            if (memberWeight.nearestSlot != null)
            {
                 memberWeight.nearestSlot.normalizedWeight = memberWeight.nearestSlot.weight / memberWeight.totalDistance;
            }
            membersSlotsTable.Add(memberWeight);
        }
        return membersSlotsTable;
    }
    MemberSlotsWeights  pass1SelectMemberForSlot(Transform slot, List<MemberSlotsWeights> unprocessedMembersSlotsWeights)
    {
        var nearestMembersWeights = new List<MemberSlotsWeights>();
        foreach (var membersWeights in unprocessedMembersSlotsWeights)
        {
            // Only members whose current nearest slot is this one compete for it in pass 1.
            if (membersWeights.nearestSlot != null && membersWeights.nearestSlot.slot == slot)
            {
                nearestMembersWeights.Add(membersWeights);
            }
        }
        if (nearestMembersWeights.Count == 1)
        {
            return nearestMembersWeights[0];
        }
        else if (nearestMembersWeights.Count > 1)
        {
            MemberSlotsWeights selMembersWeights = null;
            MemberSlotsWeights.Pair selSlotWeight = null;
            foreach (var membersWeights in nearestMembersWeights)
            {
                // Returns the nearestSlot Pair, whose normalizedWeight is set at the end of
                // buildMembersSlotsTable.
                var curSlotWeight = membersWeights.get(slot);
                if (selSlotWeight == null || selSlotWeight.normalizedWeight > curSlotWeight.normalizedWeight)
                {
                    selSlotWeight = curSlotWeight;
                    selMembersWeights = membersWeights;
                }
            }
            return selMembersWeights;
        }
        return null;
    }
    void removeSlotFromMembersSlotsTable(Transform slot, List<MemberSlotsWeights> membersSlotsTable)
    {
        foreach (var membersWeights in membersSlotsTable)
        {
            if (membersWeights.nearestSlot != null && membersWeights.nearestSlot.slot == slot)
            {
                // Clearing nearestSlot makes getNearest rescan the member's remaining
                // slotsWeights.
                membersWeights.nearestSlot = null;
            }
            foreach (var slotWeight in membersWeights.slotsWeights)
            {
                if (slotWeight.slot == slot)
                {
                    // Each slot appears once per member, so breaking right after Remove is enough
                    // and avoids enumerating the changed list.
                    membersWeights.slotsWeights.Remove(slotWeight);
                    break;
                }
            }
        }
    }
    void updateDesiredPositions()
    {
        foreach (var pair in squads)
        {
            foreach (SquadMember member in pair.Value)
            {
                if (member.desiredSlot != null)
                {
                    // Smoothing example: with a deltaTime of 0.02 and a speed of 6, the desired
                    // position moves 0.12 per frame toward a slot that is 3 units away.
                    Vector3 destination = member.desiredSlot.position;
                    Vector3 positionOffset = destination - member.desiredPosition;
                    var sqrPositionOffset = positionOffset.sqrMagnitude;
                    if (sqrPositionOffset < maxDesiredSlotOffsetSqr)
                    {
                        member.desiredPosition = destination;
                    }
                    else
                    {
                        float desiredMoveDistance = Time.deltaTime * desiredPositionMoveSpeed;
                        // Squares are compared so no square root is needed. If a step would reach
                        // or pass the slot, the position lands exactly on it.
                        if ((desiredMoveDistance * desiredMoveDistance) >= sqrPositionOffset)
                        {
                            member.desiredPosition = destination;
                        }
                        else
                        {
                            positionOffset.Normalize();
                            member.desiredPosition += positionOffset * desiredMoveDistance;
                        }
                    }
                }
            }
        }
    }
    private List<Transform> getSquadSlots(SquadType squadType)
    {
        // Any value other than Melee or MeleeBoss maps to the range slots.
        return squadType == SquadType.Melee ? slotsHolder.meleeEnemySlots
             : (squadType == SquadType.MeleeBoss ? slotsHolder.meleeBossSlots
             : slotsHolder.rangeEnemySlots);
    }
    private List<SquadMember> getUnslotedSquadMembers(SquadType squadType)
    {
        // Collects the members of one squad that currently have no slot.
        var membersWithoutDesiredSlots = new List<SquadMember>();
        foreach (var member in squads[squadType])
        {
            if (member.desiredSlot == null)
            {
                membersWithoutDesiredSlots.Add(member);
            }
        }
        return membersWithoutDesiredSlots;
    }
    /// <summary>
    /// One member's candidate slots with their squared distances, plus a cached nearest entry that
    /// is cleared once taken.
    /// </summary>
    class MemberSlotsWeights
    {
        public SquadMember  member;
        public float        totalDistance;
        public List<Pair>   slotsWeights;
        public Pair         nearestSlot;
        public Pair get(Transform slot)
        {
            if (nearestSlot != null && nearestSlot.slot == slot)
            {
                return nearestSlot;
            }
            foreach (var slotWeight in slotsWeights)
            {
                if (slotWeight.slot == slot)
                {
                    return slotWeight;
                }
            }
            return null;
        }
        public Pair getNearest()
        {
            if (nearestSlot != null)
            {
                return nearestSlot;
            }
            else
            {
                float  distance = 0.0f;
                // This local shadows the field, so the scan result is not cached and each call
                // rescans. With an empty list it returns null.
                Pair  nearestSlot = null;
                foreach (var slotWeight in slotsWeights)
                {
                    if (nearestSlot == null || distance > slotWeight.weight)
                    {
                        distance = slotWeight.weight;
                        nearestSlot = slotWeight;
                    }
                }
                return nearestSlot;
            }
        }
        /// <summary>
        /// weight is the squared distance from the member to the slot, and normalizedWeight is that
        /// distance as a fraction of the member's total.
        /// </summary>
        public class Pair
        {
            public Transform    slot;
            public float        weight;
            public float        normalizedWeight;
            public Pair(Transform slot_, float weight_, float normalizedWeight_)
            {
                slot = slot_;
                weight = weight_;
                normalizedWeight = normalizedWeight_;
            }
        };
    };
}
