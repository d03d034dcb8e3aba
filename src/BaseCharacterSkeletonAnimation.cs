/*
 * Drives a Spine character's animations from gameplay calls and reports animation progress back
 * through C# events. Gameplay code calls action methods (attack, hit, die, special, custom, phase
 * change) that start one-shot states, or sets flags such as Walking, Running, IsTalking and stun
 * that choose the looping state. State enums become animation names through
 * CharacterAnimationNameTranslator, using the current Direction and phase, and names are turned
 * back into states when Spine reports start, end or keyed events. The wrapper base class calls the
 * overrides here, and these overrides raise the matching events. Sorting-layer, slot-colour and
 * attachment helpers let equipment textures replace slot images at runtime.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;
using AnimationState = Spine.AnimationState;

[RequireComponent ( typeof(SkeletonAnimation) )]
public class BaseCharacterSkeletonAnimation : SkeletonAnimationWrapper<CharacterAnimationState>
{
    /// <summary>
    /// Set by Die and cleared by Revive; while set, ChangeToOneShootState still runs but logs a
    /// warning.
    /// </summary>
    protected bool IsDead;
    /// <summary>
    /// When non-empty, SetStartState plays Spawn instead of Idle, so SetSpawnAnimation must run
    /// before the start state is chosen.
    /// </summary>
    protected string SpawnAnimationName;
    protected string CustomAnimationName;
    /// <summary>
    /// Renderer sorting values saved by SetSpawnAnimation and restored by OnSpawnAnimationFinished.
    /// </summary>
    protected string AfterSpawnSortingLayer;
    protected int AfterSpawnSortingOrder;
    protected bool isStun;

    private string currentPhase;
    public string NextPhase;

    /// <summary>
    /// Direction of the animation actually playing, parsed from its name in StateStarted. It can
    /// differ from Direction until a matching animation is started.
    /// </summary>
    protected CharacterDirection CurDirection;

    private float attackSpeed = 1;
    private float moveSpeed = 1;
    private CharacterDirection direction = CharacterDirection.Right;

    public bool Walking;
    public bool Running;
    public bool IsTalking;

    public event Action DeathStarted;
    public event Action DeathFinished;
    public event Action ResurrectFinished;
    public event Action AnimEventOnAttack;
    public event Action AnimEventOnCriticalAttack;
    public event Action AnimEventOnStep;
    public virtual event Action Special1Finished;
    public virtual event Action Special2Finished;
    public virtual event Action Special3Finished;
    public virtual event Action AnimEventOnSpecial1;
    public virtual event Action AnimEventOnSpecial2;
    public virtual event Action AnimEventOnSpecial3;
    public event Action PhaseTransitionEnd;
    public event Action SpawnAnimationFinished;
    public event Action CustomAnimationFinished;

    public string CurrentPhase
    {
        get { return currentPhase; }
        // An empty string is stored as null, so "" and null both mean no phase when names are
        // built.
        set { currentPhase = !string.IsNullOrEmpty ( value ) ? value : null; }
    }

    public virtual CharacterDirection Direction
    {
        get { return direction; }

        set
        {
            // Only a real change refreshes, and only once the Skeleton component exists and has
            // not been destroyed (Unity object truth test).
            if ( direction != value )
            {
                direction = value;

                if ( Skeleton )
                    RefreshAnimationState ();
            }
        }
    }

    public float AttackSpeed
    {
        get { return attackSpeed; }

        set
        {
            attackSpeed = value;
            // Reapplies the time scale for the playing state at once. For example, setting
            // AttackSpeed to 1.5 while Idle leaves timeScale at MoveSpeed, because
            // GetSpeedForState picks the speed by state.
            Skeleton.timeScale = GetSpeedForState ( PlayingState );
        }
    }

    public float MoveSpeed
    {
        get { return moveSpeed; }

        set
        {
            moveSpeed = value;
            Skeleton.timeScale = GetSpeedForState ( PlayingState );
        }
    }

    public string SkinName { get; private set; }

    #region Anim Event

    public void Hit ()
    {
        ChangeToOneShootState ( CharacterAnimationState.Hit );
    }

    public virtual void Attack ()
    {
        ChangeToOneShootState ( CharacterAnimationState.Attack );
    }

    public virtual void CriticalAttack ()
    {
        ChangeToOneShootState ( CharacterAnimationState.AttackCritical );
    }

    public void KnockBack ()
    {
        ChangeToOneShootState ( CharacterAnimationState.Knockback );
    }

    public virtual void Die ()
    {
        // Death is requested before IsDead is set, so this call does not trigger the after-death
        // warning.
        ChangeToOneShootState ( CharacterAnimationState.Death );
        IsDead = true;
    }

    public void Revive ()
    {
        if ( IsDead )
        {
            // The flag is cleared before the one-shot starts, so Resurrection does not log the
            // after-death warning. The Skeleton is re-enabled because AnimatedStateEnd disabled it
            // when the death animation ended.
            IsDead = false;
            Skeleton.enabled = true;
            ChangeToOneShootState ( CharacterAnimationState.Resurrection );
        }
    }

    public virtual void Stun ()
    {
        isStun = true;
        // Stun switches immediately. StopStun only clears the flag, so the Stun loop keeps playing
        // until ProcessingContinuesAnimation runs again and chooses another state.
        ProcessingContinuesAnimation ();
    }

    public virtual void StopStun ()
    {
        isStun = false;
    }

    public virtual void Special1 ()
    {
        ChangeToOneShootState ( CharacterAnimationState.Special1 );
    }

    public virtual void Special2 ()
    {
        ChangeToOneShootState ( CharacterAnimationState.Special2 );
    }

    public void Special3 ()
    {
        ChangeToOneShootState ( CharacterAnimationState.Special3 );
    }

    public void PhaseTransition ( string nextPhaseName )
    {
        // Stored first because AddAnimationAfterOneshot queues Idle under NextPhase, and
        // OnPhaseTransitionEnd copies it into CurrentPhase.
        NextPhase = nextPhaseName;
        ChangeToOneShootState ( CharacterAnimationState.PhaseTransition );
    }

    #endregion

    public void SetSkin ( string skinName )
    {
        // Checks that the skin exists in the skeleton data before touching anything. On a miss it
        // warns and returns, leaving the skin unchanged.
        SkeletonData skeletonData = Skeleton.skeletonDataAsset.GetAnimationStateData ().SkeletonData;
        Skin findSkin = skeletonData.FindSkin ( skinName );
        if ( findSkin == null )
        {
            Warning ( string.Format ( "Skin not found: " + skinName ) );
            return;
        }

        // initialSkinName is set so a rebuilt skeleton uses this skin. The live skeleton is
        // updated only if it has already been built.
        Skeleton.initialSkinName = skinName;
        SkinName = skinName;

        if ( Skeleton.skeleton != null ) Skeleton.skeleton.SetSkin ( skinName );
    }

    public void SetSpawnAnimation ( string animationName, string renderSortingLayer, int renderSortingOrder )
    {
        SpawnAnimationName = animationName;
        // The renderer's current sorting values are saved before the spawn values replace them, so
        // they can be restored when Spawn ends.
        AfterSpawnSortingLayer = renderer.sortingLayerName;
        AfterSpawnSortingOrder = renderer.sortingOrder;
        renderer.sortingLayerName = renderSortingLayer;
        renderer.sortingOrder = renderSortingOrder;
    }

    public void PlayCustomAnimation ( string animationName, bool usePhase )
    {
        // With usePhase, the stored name includes the phase. GetAnimationState matches on exactly
        // this stored name to recognise Custom.
        CustomAnimationName = usePhase
            ? CharacterAnimationNameTranslator.ApplyAnimationPhase ( animationName, CurrentPhase )
            : animationName;

        ChangeToOneShootState ( CharacterAnimationState.Custom );
    }

    public string GetCurrentAnimationName ()
    {
        // Reads the animation on track 0, the track all states in this class use, and strips the
        // translator's postfix from its name.
        var currentAnimation = Skeleton.state.GetCurrent ( 0 ).animation.name;
        return CharacterAnimationNameTranslator.RemovePostfix ( currentAnimation );
    }

    protected override float GetSpeedForState ( CharacterAnimationState state )
    {
        // Every attack variant scales with AttackSpeed, Move and Idle scale with MoveSpeed, and
        // any other state uses the base speed.
        if ( state == CharacterAnimationState.Attack ||
            state == CharacterAnimationState.Attack2 ||
            state == CharacterAnimationState.Attack3 ||
            state == CharacterAnimationState.Attack4 ||
            state == CharacterAnimationState.AttackCritical ||
            state == CharacterAnimationState.AttackCritical2 )
            return AttackSpeed;
        if ( state == CharacterAnimationState.Move ||
            state == CharacterAnimationState.Idle )
            return MoveSpeed;
        return base.GetSpeedForState ( state );
    }

    protected override void SetStartState ()
    {
        // An empty or null spawn name falls back to a looping Idle.
        if ( !string.IsNullOrEmpty ( SpawnAnimationName ) )
            ApplyOneShotAnimation ( CharacterAnimationState.Spawn );
        else
            ApplyState ( CharacterAnimationState.Idle, true );
    }

    protected override void ChangeToOneShootState ( CharacterAnimationState newState )
    {
        if ( IsDead )
            Warning ( "Change state after death!" );

        base.ChangeToOneShootState ( newState );
    }

    protected override void ProcessingContinuesAnimation ()
    {
        if ( isStun )
        {
            // Each branch returns early when the wanted loop already plays in the wanted
            // direction, so the loop is not restarted. Priority is stun, then walking (Run if
            // Running, else Move), then talking, then Idle. Example: walking, not running, Move
            // playing with CurDirection Left while Direction is Right, so Move is applied again
            // and is named for Right.
            if ( PlayingState == CharacterAnimationState.Stun && CurDirection == Direction ) return;
            ApplyState ( CharacterAnimationState.Stun, true );
        }
        else if ( Walking )
        {
            if ( Running )
            {
                if ( PlayingState == CharacterAnimationState.Run && CurDirection == Direction ) return;
                ApplyState ( CharacterAnimationState.Run, true );
            }
            else
            {
                if ( PlayingState == CharacterAnimationState.Move && CurDirection == Direction ) return;
                ApplyState ( CharacterAnimationState.Move, true );
            }
        }
        else if ( IsTalking )
        {
            if ( PlayingState == CharacterAnimationState.Talk && CurDirection == Direction ) return;
            ApplyState ( CharacterAnimationState.Talk, true );
        }
        else
        {
            if ( PlayingState == CharacterAnimationState.Idle && CurDirection == Direction ) return;
            ApplyState ( CharacterAnimationState.Idle, true );
        }
    }

    protected override void AddAnimationAfterOneshot ( CharacterAnimationState state )
    {
        // PhaseTransition queues Idle under NextPhase, because CurrentPhase changes only when the
        // transition ends. The three death states queue nothing, so no Idle follows a death. Every
        // other one-shot queues a looping Idle on track 0 with no delay.
        if ( state == CharacterAnimationState.PhaseTransition )
            Skeleton.state.AddAnimation (
                0,
                CharacterAnimationNameTranslator.GetName ( CharacterAnimationState.Idle, Direction, NextPhase ),
                true,
                0 );
        else if ( state != CharacterAnimationState.Death &&
                 state != CharacterAnimationState.Death2 &&
                 state != CharacterAnimationState.Death3 )
            Skeleton.state.AddAnimation (
                0,
                CharacterAnimationNameTranslator.GetName ( CharacterAnimationState.Idle, Direction, CurrentPhase ),
                true,
                0 );
    }

    protected override CharacterAnimationState GetAnimationState ( AnimationState state )
    {
        // Spawn and Custom names are compared before the translator runs, because they are set at
        // runtime rather than built by the translator.
        var animationName = state.GetCurrent ( 0 ).animation.name;

        if ( animationName == SpawnAnimationName )
            return CharacterAnimationState.Spawn;

        if ( animationName == CustomAnimationName )
            return CharacterAnimationState.Custom;

        return CharacterAnimationNameTranslator.GetState ( animationName );
    }

    protected override string GetAnimationName ( CharacterAnimationState state )
    {
        if ( state == CharacterAnimationState.Spawn )
        {
            // A missing spawn or custom name logs an error and resolves to the Idle name instead
            // of returning an empty name.
            if ( !string.IsNullOrEmpty ( SpawnAnimationName ) )
                return SpawnAnimationName;

            Debug.LogError ( "Spawn animation is not set! Reset character to 'idle' state!" );
            state = CharacterAnimationState.Idle;
        }
        else if ( state == CharacterAnimationState.Custom )
        {
            if ( !string.IsNullOrEmpty ( CustomAnimationName ) )
                return CustomAnimationName;

            Debug.LogError ( "Custom animation is not set! Reset character to 'idle' state!" );
            state = CharacterAnimationState.Idle;
        }

        // Names are built from the current Direction and CurrentPhase at the moment the state is
        // applied.
        return CharacterAnimationNameTranslator.GetName ( state, Direction, CurrentPhase );
    }

    protected override void StateStarted ( AnimationState state, int trackIndex )
    {
        // CurDirection is read back from the started animation's name. This is the value the
        // early-return checks in ProcessingContinuesAnimation compare against Direction.
        base.StateStarted ( state, trackIndex );

        var animatedState = GetAnimationState ( state );
        if ( animatedState == CharacterAnimationState.Death ||
            animatedState == CharacterAnimationState.Death2 ||
            animatedState == CharacterAnimationState.Death3 )
            OnDeathStarted ();

        CurDirection = CharacterAnimationNameTranslator.GetDirection ( state.GetCurrent ( 0 ).animation.name );
    }

    protected override void AnimationStateEnd ( AnimationState state )
    {
        // Maps the finished track-0 animation to its state and direction, then hands off to the
        // virtual AnimatedStateEnd.
        var playedState = GetAnimationState ( state );
        var direction = CharacterAnimationNameTranslator.GetDirection ( state.GetCurrent ( 0 ).animation.name );

        AnimatedStateEnd ( playedState, direction );
    }

    protected virtual void AnimatedStateEnd ( CharacterAnimationState finishedState, CharacterDirection finishedDirection )
    {
        switch ( finishedState )
        {
            case CharacterAnimationState.Move:
            case CharacterAnimationState.Run:
                // A finished Move or Run clears both movement flags, so the next continuous-state
                // pass falls through to talking or Idle.
                Walking = false;
                Running = false;
                break;
            case CharacterAnimationState.Death:
            case CharacterAnimationState.Death2:
            case CharacterAnimationState.Death3:
                // Disabling the Skeleton component holds the character after death. Revive enables
                // it again.
                Skeleton.enabled = false;
                OnDeathFinished ();
                break;
            case CharacterAnimationState.Special1:
                OnSpecial1Finished ();
                break;
            case CharacterAnimationState.Special2:
                OnSpecial2Finished ();
                break;
            case CharacterAnimationState.Special3:
                OnSpecial3Finished ();
                break;
            case CharacterAnimationState.Resurrection:
                OnResurrectFinished ();
                break;
            case CharacterAnimationState.PhaseTransition:
                OnPhaseTransitionEnd ();
                break;
            case CharacterAnimationState.Spawn:
                OnSpawnAnimationFinished ();
                break;
            case CharacterAnimationState.Custom:
                if ( CustomAnimationFinished != null )
                    CustomAnimationFinished ();
                break;
        }
    }

    protected override void DoAnimationEvent ( AnimationState state, int trackIndex, Event e )
    {
        // Resolves the state and direction of the animation on track 0 before dispatching the
        // keyed event by name.
        var animationName = state.GetCurrent ( 0 ).Animation.name;
        var animationDirection = CharacterAnimationNameTranslator.GetDirection ( animationName );
        var animationState = GetAnimationState ( state );

        DoAnimationEvent ( animationState, animationDirection, e );
    }

    protected virtual void DoAnimationEvent ( CharacterAnimationState eventState, CharacterDirection eventDirection,
                                             Event eventContext )
    {
        // Dispatch depends only on the Spine event's name, and names not listed are ignored. This
        // base switch does not read eventState or eventDirection, but overrides receive them.
        switch ( eventContext.Data.Name )
        {
            case "animEventDoAttack":
                OnAnimEventOnAttack ();
                break;

            case "animEventDoCriticalAttack":
                OnAnimEventOnCriticalAttack ();
                break;

            case "animEventDoStep":
                OnAnimEventOnStep ();
                break;

            case "animEventDoSpecialAttack1":
                OnAnimEventOnSpecial1 ();
                break;

            case "animEventDoSpecialAttack2":
                OnAnimEventOnSpecial2 ();
                break;

            case "animEventDoSpecialAttack3":
                OnAnimEventOnSpecial3 ();
                break;
        }
    }

    protected virtual void OnDeathFinished ()
    {
        if ( DeathFinished != null )
            DeathFinished ();
    }

    protected virtual void OnResurrectFinished ()
    {
        if ( ResurrectFinished != null )
            ResurrectFinished ();
    }

    protected virtual void OnDeathStarted ()
    {
        if ( DeathStarted != null )
            DeathStarted ();
    }

    protected virtual void OnAnimEventOnAttack ()
    {
        if ( AnimEventOnAttack != null )
            AnimEventOnAttack ();
    }

    protected virtual void OnAnimEventOnCriticalAttack ()
    {
        if ( AnimEventOnCriticalAttack != null )
            AnimEventOnCriticalAttack ();
    }

    protected virtual void OnAnimEventOnStep ()
    {
        if ( AnimEventOnStep != null )
            AnimEventOnStep ();
    }

    protected virtual void OnSpecial1Finished ()
    {
        if ( Special1Finished != null )
            Special1Finished ();
    }

    protected virtual void OnSpecial2Finished ()
    {
        if ( Special2Finished != null )
            Special2Finished ();
    }

    protected virtual void OnSpecial3Finished ()
    {
        if ( Special3Finished != null )
            Special3Finished ();
    }

    protected virtual void OnAnimEventOnSpecial1 ()
    {
        if ( AnimEventOnSpecial1 != null )
            AnimEventOnSpecial1 ();
    }

    protected virtual void OnAnimEventOnSpecial2 ()
    {
        if ( AnimEventOnSpecial2 != null )
            AnimEventOnSpecial2 ();
    }

    protected virtual void OnAnimEventOnSpecial3 ()
    {
        if ( AnimEventOnSpecial3 != null )
            AnimEventOnSpecial3 ();
    }

    protected virtual void OnPhaseTransitionEnd ()
    {
        // An empty NextPhase becomes null, so finishing a transition to "" clears the phase. The
        // phase is committed before PhaseTransitionEnd fires, so handlers see the new phase.
        CurrentPhase = NextPhase != string.Empty ? NextPhase : null;

        if ( PhaseTransitionEnd != null )
            PhaseTransitionEnd ();
    }

    protected virtual void OnSpawnAnimationFinished ()
    {
        // Restores the sorting layer and order saved in SetSpawnAnimation.
        renderer.sortingLayerName = AfterSpawnSortingLayer;
        renderer.sortingOrder = AfterSpawnSortingOrder;

        if ( SpawnAnimationFinished != null )
            SpawnAnimationFinished ();
    }

    public void ChangeSlotSkin ( string spriteName, string slotName, string skinName )
    {
        // Looks up the attachment in the named skin by the slot's index and the sprite name, then
        // puts it straight onto the live slot.
        SkeletonData skeletonData = Skeleton.skeletonDataAsset.GetAnimationStateData ().SkeletonData;
        Skin newSkin = skeletonData.FindSkin ( skinName );
        int slotIndex = skeletonData.FindSlotIndex ( slotName );
        Attachment newAttachment = newSkin.GetAttachment ( slotIndex, spriteName );
        this.Skeleton.skeleton.slots[slotIndex].Attachment = newAttachment;
    }

    public void ChangeAttachment ( EquipmentItemGameplaySettings settings, string slotName )
    {
        SkeletonData skeletonData = Skeleton.skeletonDataAsset.GetAnimationStateData ().SkeletonData;
        int slotIndex = skeletonData.FindSlotIndex ( slotName );
        // The type of the attachment currently in the slot decides the kind of replacement. A mesh
        // gets a mesh that keeps the old geometry, a skinned mesh logs an error and leaves the
        // slot as it is, and anything else gets a region attachment. slotName doubles as the new
        // attachment's name.
        var meshAttachment = Skeleton.skeleton.slots[slotIndex].Attachment as MeshAttachment;
        var skinnedMeshAttachment = Skeleton.skeleton.slots[slotIndex].Attachment as SkinnedMeshAttachment;
        Attachment newAttachment;
        if ( meshAttachment != null )
        {
            newAttachment = TextureToMeshAttachment ( settings, slotName, meshAttachment );
        }
        else if ( skinnedMeshAttachment != null )
        {
            Debug.LogError ( "TextureToSkinnedMeshAttachment is not implemented!!" );
            return;
        }
        else
        {
            newAttachment = TextureToRegionAttachment ( settings, slotName );
        }
        ChangeAttachment ( newAttachment, slotName );
    }

    public void ChangeAttachment ( Attachment attachment, string slotName )
    {
        SkeletonData skeletonData = Skeleton.skeletonDataAsset.GetAnimationStateData ().SkeletonData;
        int slotIndex = skeletonData.FindSlotIndex ( slotName );
        // Out-of-range indexes, including a not-found slot, log a warning instead of writing.
        if ( slotIndex >= 0 && slotIndex < Skeleton.skeleton.slots.Count )
        {
            Skeleton.skeleton.slots[slotIndex].Attachment = attachment;
        }
        else
        {
            Warning ( string.Format ( "NotFound Attachment: {0}", slotName ) );
        }
    }

    public void ChangeAttachmentColor ( string slotName, Color newColor )
    {
        SkeletonData skeletonData = Skeleton.skeletonDataAsset.GetAnimationStateData ().SkeletonData;
        int slotIndex = skeletonData.FindSlotIndex ( slotName );
        if ( slotIndex >= 0 && slotIndex < Skeleton.skeleton.slots.Count )
        {
            // Writes the Unity colour's 0–1 channels into the slot's tint.
            Skeleton.skeleton.slots[slotIndex].R = newColor.r;
            Skeleton.skeleton.slots[slotIndex].G = newColor.g;
            Skeleton.skeleton.slots[slotIndex].B = newColor.b;
            Skeleton.skeleton.slots[slotIndex].A = newColor.a;
        }
        else
        {
            Warning ( string.Format ( "NotFound Attachment: {0}", slotName ) );
        }
    }

    public MeshAttachment TextureToMeshAttachment ( EquipmentItemGameplaySettings settings, string nameInAtlas,
                                                   MeshAttachment oldMesh )
    {
        //makr atlasPage
        AtlasPage atlasPage = new AtlasPage ();
        // Builds a one-page atlas around the equipment material, sized from its main texture.
        // GetAttachmentSettings then measures the sprite's region against that page.
        atlasPage.rendererObject = settings.Material;
        atlasPage.width = settings.Material.mainTexture.width;
        atlasPage.height = settings.Material.mainTexture.height;

        AtlasRegion atlasRegion = new AtlasRegion ();
        atlasRegion.page = atlasPage;

        //make MeshAttachment
        var newMesh = new MeshAttachment ( nameInAtlas );
        newMesh.RendererObject = atlasRegion;

        var attachmentSettings = ResourcesLazyAttachmentLoader.GetAttachmentSettings ( settings.SingleSprite, atlasRegion );

        newMesh.RegionU = attachmentSettings.U;
        newMesh.RegionV = attachmentSettings.V;
        newMesh.RegionU2 = attachmentSettings.U2;
        newMesh.RegionV2 = attachmentSettings.V2;
        newMesh.regionOffsetX = attachmentSettings.OffsetX;
        newMesh.regionOffsetY = attachmentSettings.OffsetY;
        newMesh.regionWidth = attachmentSettings.Width;
        newMesh.regionHeight = attachmentSettings.Height;
        newMesh.RegionOriginalWidth = attachmentSettings.OriginalWidth;
        newMesh.RegionOriginalHeight = attachmentSettings.OriginalHeight;
        // Path, vertices, triangles and regionUVs from the old mesh are assigned by reference, so
        // the new attachment shares these arrays and deforms like the one it replaces.
        newMesh.Path = oldMesh.Path;
        newMesh.vertices = oldMesh.vertices;
        newMesh.triangles = oldMesh.triangles;
        newMesh.regionUVs = oldMesh.regionUVs;
        // UpdateUVs maps regionUVs into the region set above, so it must follow both the region
        // fields and regionUVs.
        newMesh.UpdateUVs ();
        newMesh.r = oldMesh.r;
        newMesh.g = oldMesh.g;
        newMesh.b = oldMesh.b;
        newMesh.a = oldMesh.a;
        newMesh.HullLength = oldMesh.HullLength;
        newMesh.Edges = oldMesh.Edges;
        newMesh.Width = oldMesh.Width;
        newMesh.Height = oldMesh.Height;

        return newMesh;
    }

    public static RegionAttachment TextureToRegionAttachment ( EquipmentItemGameplaySettings settings,
                                                            string nameInAtlas )
    {
        //makr atlasPage
        AtlasPage atlasPage = new AtlasPage ();
        // Wraps the material in the same one-page atlas setup that TextureToMeshAttachment uses.
        atlasPage.rendererObject = settings.Material;
        atlasPage.width = settings.Material.mainTexture.width;
        atlasPage.height = settings.Material.mainTexture.height;

        AtlasRegion atlasRegion = new AtlasRegion ();
        atlasRegion.page = atlasPage;

        var newAttachment = new RegionAttachment ( nameInAtlas );
        newAttachment.RendererObject = atlasRegion;

        var attachmentSettings = ResourcesLazyAttachmentLoader.GetAttachmentSettings ( settings.SingleSprite, atlasRegion );

        newAttachment.SetUVs ( attachmentSettings.U, attachmentSettings.V, attachmentSettings.U2, attachmentSettings.V2, attachmentSettings.Rotate );
        newAttachment.regionOffsetX = attachmentSettings.OffsetX;
        newAttachment.regionOffsetY = attachmentSettings.OffsetY;
        newAttachment.regionWidth = attachmentSettings.Width;
        newAttachment.regionHeight = attachmentSettings.Height;
        newAttachment.RegionOriginalWidth = attachmentSettings.OriginalWidth;
        newAttachment.RegionOriginalHeight = attachmentSettings.OriginalHeight;
        // The quad is given unit scale, no rotation and the region's own size. UpdateOffset
        // computes its corners from these fields, so it has to run after all of them are set.
        newAttachment.scaleX = 1f;
        newAttachment.scaleY = 1f;
        newAttachment.rotation = 0f;
        newAttachment.width = attachmentSettings.Width;
        newAttachment.height = attachmentSettings.Height;
        newAttachment.UpdateOffset ();

        return newAttachment;
    }
}
