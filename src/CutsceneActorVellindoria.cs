/*
 * Runs a character's sustained Special1 spell in cutscenes. Starting it switches the animator into
 * Special1, parents two effect objects to hand bones, shows the effects and activates the bones.
 * Stopping it undoes each step. The bones are looked up in Start, so StartSpecial1Animaton needs
 * Start to have run first.
 */
using UnityEngine;
using UnityBone;

public class CutsceneActorVellindoria : CutsceneActorCharacter
{
    public static Vector3 BubbleOffset = new Vector3(0f, 3.5f, 0f);

    public BoneManager BoneManager = null;

    public GameObject SpellFXRight = null;
    public GameObject SpellFXLeft = null;

    /// <summary>
    /// Keys looked up in BoneManager in Start to find the hand bones.
    /// </summary>
    private const string RightHandBone = "bone15";
    private const string LeftHandBone = "bone12";
    private Bone RightHand;
    private Bone LeftHand;

    protected override void Awake()
    {
        base.Awake();
        BodyAnimator.Direction = CharacterDirection.Right;
    }

    protected override void Start()
    {
        base.Start();

        RightHand = BoneManager[RightHandBone];
        LeftHand = BoneManager[LeftHandBone];
    }

    public VellindoriaSkeletonAnimation VellindoriaAnimator
    {
        get { return BodyAnimator as VellindoriaSkeletonAnimation; }
    }

    public void StartSpecial1Animaton()
    {
        VellindoriaAnimator.Special1();
        // Parenting to the hand bones makes the effects follow the hands as the skeleton animates.
        SpellFXRight.transform.parent = RightHand.transform;
        SpellFXLeft.transform.parent = LeftHand.transform;

        SpellFXRight.SetActive(true);
        SpellFXLeft.SetActive(true);

        RightHand.Activate(true);
        LeftHand.Activate(true);
    }

    public void StopSpecial1Animation()
    {
        VellindoriaAnimator.StopSpecial1();
        // Effects go back under the actor root, so they stay with the actor while hidden.
        SpellFXRight.transform.parent = transform;
        SpellFXLeft.transform.parent = transform;

        SpellFXRight.SetActive(false);
        SpellFXLeft.SetActive(false);

        RightHand.Activate(false);
        LeftHand.Activate(false);
    }
}
