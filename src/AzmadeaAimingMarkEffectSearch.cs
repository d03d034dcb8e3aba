using Common.Operations;
using UnityEngine;

/// <summary>
/// Mark on the ground where Azmadea will land: it starts under her and runs after the target at
/// the target's move speed times the aim factor until the operation is skipped. Its last position
/// is the landing point.
/// </summary>
public class AzmadeaAimingMarkEffectSearch : LoopEffect
{
    public class AzmadeaAimingMarkEffectParametrs : LoopEffectParametrs
    {
        public readonly AzmadeaController Sender;
        public readonly BaseHeroController Target;
        public readonly float AimSpeedFactor;

        public AzmadeaAimingMarkEffectParametrs(IExecutorOperationControl control, AzmadeaController sender,
                                                BaseHeroController target, float aimSpeedFactor)
            : base(control)
        {
            Sender = sender;
            Target = target;
            AimSpeedFactor = aimSpeedFactor;
        }
    }

    private AzmadeaAimingMarkEffectParametrs parametrs;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        parametrs = (AzmadeaAimingMarkEffectParametrs)prms;
    }

    protected override void Update()
    {
        base.Update();
        var target = parametrs.Target;
        if (!target || target.IsDead() || parametrs.Control == null || parametrs.Control.Skipped)
            return;

        var step = target.GetMoveSpeed() * parametrs.AimSpeedFactor * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, target.Position, step);
    }
}
