/*
 * Holds the slot transform lists, per squad and for waiting enemies, that PlayersTeammate
 * distributes enemies across.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayersTeammateSlots: MonoBehaviour
{
    public List<Transform>  meleeEnemySlots;
    public List<Transform>  meleeBossSlots;
    public List<Transform>  rangeEnemySlots;
    public List<Transform>  waitMeleeEnemySlots;
    public List<Transform>  waitRangeEnemySlots;
}
