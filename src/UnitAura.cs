using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives a status to every living unit of its own side within Radius of it, for as long as the
/// unit stays in range and the aura exists. RefreshEffect gives the statuses again after the aura's
/// values were changed.
/// </summary>
public abstract class UnitAura : MonoBehaviour
{
    public float Radius;

    private readonly Dictionary<BaseUnitController, CharacterStatusBase> capturedUnits = new Dictionary<BaseUnitController, CharacterStatusBase>();

    protected abstract CharacterStatusBase GetStatus(BaseUnitController target);

    protected virtual bool CheckUnit(BaseUnitController unit)
    {
        return unit && !unit.IsDead() && (unit.Position - transform.position).sqrMagnitude <= Radius * Radius;
    }

    public void RefreshEffect()
    {
        ReleaseAll();
        UpdateCapturedUnits();
    }

    protected void Update()
    {
        UpdateCapturedUnits();
    }

    protected void OnDestroy()
    {
        ReleaseAll();
    }

    private void UpdateCapturedUnits()
    {
        if (!GameLoader.Game)
            return;

        foreach (var unit in new List<BaseUnitController>(capturedUnits.Keys))
        {
            if (!CheckUnit(unit))
            {
                Release(unit);
            }
        }

        foreach (var unit in GetSideUnits())
        {
            if (!capturedUnits.ContainsKey(unit) && CheckUnit(unit))
            {
                var status = GetStatus(unit);
                capturedUnits.Add(unit, status);
                unit.StatusesContainer.AttachStatus(status);
            }
        }
    }

    /// <summary>
    /// The units on the same side as the unit carrying the aura.
    /// </summary>
    private IEnumerable<BaseUnitController> GetSideUnits()
    {
        if (GetComponent<BaseHeroController>())
        {
            foreach (var hero in GameLoader.Game.AllHeroes)
                yield return hero;
        }
        else
        {
            foreach (var enemy in GameLoader.Game.AllEnemies)
                yield return enemy;
        }
    }

    private void Release(BaseUnitController unit)
    {
        var status = capturedUnits[unit];
        capturedUnits.Remove(unit);
        if (unit && status != null)
        {
            unit.StatusesContainer.RemoveStatus(status);
        }
    }

    private void ReleaseAll()
    {
        foreach (var unit in new List<BaseUnitController>(capturedUnits.Keys))
        {
            Release(unit);
        }
    }
}
