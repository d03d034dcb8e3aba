/*
 * Status that plays a visual effect for as long as it lives. Start gets an operation handle and
 * plays the effect with parameters bound to that handle. Update moves the effect to the owner each
 * frame while the handle is unfinished. Stop skips the handle to end the effect.
 */
using UnityEngine;

public abstract class BaseCharacterStatusWithEffect : CharacterStatusBase
{
    protected EffectPlayerBase StatusEffectPrefab;
    protected Common.Operations.OperationControl StatusEffectHandler;
    protected EffectPlayerBase StatusEffect;

    public BaseCharacterStatusWithEffect(float timeToLive, EffectPlayerBase statusEffectPrefab) : base(timeToLive)
    {
        this.StatusEffectPrefab = statusEffectPrefab;
    }

    public override void Start()
    {
        base.Start();
        if (StatusEffectPrefab)
        {
            // The handle has to exist before PlayEffect, because SpawnEffectParameters wraps
            // StatusEffectHandler; the effect would otherwise get a null handle.
            StatusEffectHandler = Common.Operations.OperationsManager.GetNew();
            StatusEffect = EffectsManager.PlayEffect(StatusEffectPrefab, GetStatusEffectPivot(), SpawnEffectParameters());
        }
    }

    /// <summary>
    /// Falls back from the owner's position to the effect's own position, then to the origin.
    /// During Start, StatusEffect is not yet assigned, so without an owner the effect spawns at
    /// Vector3.zero.
    /// </summary>
    virtual public Vector3 GetStatusEffectPivot()
    {
        return Owner ? Owner.Position : (StatusEffect ? StatusEffect.transform.position : Vector3.zero);
    }

    virtual public EffectPlayerBase.EffectParamsBase SpawnEffectParameters()
    {
        return new LoopEffect.LoopEffectParametrs(StatusEffectHandler);
    }

    public override bool Update(float deltaTime)
    {
        // When the base update returns true, this returns true at once and leaves the effect where
        // it is.
        if (base.Update(deltaTime))
        {
            return true;
        }
        if (StatusEffect && StatusEffectHandler != null && !StatusEffectHandler.Finished)
        {
            StatusEffect.transform.position = this.GetStatusEffectPivot();
        }
        return false;
    }

    public override void Stop()
    {
        base.Stop();
        // The handle is null when no prefab was given, because Start only creates it alongside an
        // effect.
        if (StatusEffectHandler != null)
        {
            StatusEffectHandler.Skip();
        }
    }
}
