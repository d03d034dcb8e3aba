/*
 * Runs this mission's gate cutscenes while the mission is unaccomplished. Entering room index 3
 * brings in the princess actor for a four-line exchange with the hero. She then steps aside and
 * starts her special animation, and the gates play "GateWiggle". On a win, her animation stops,
 * she walks toward the hero and the gates open. GatesAnimator is looked up only in
 * CleanupBeforeRestart, so both sequences rely on it having run first. VellindoriaActor carries
 * the actor from the room sequence into the win sequence.
 */
using UnityEngine;
using System.Collections;

public class Cutscene1_8 : CutsceneDirector
{    
    public GameObject PrincessActorPrefab;    

    /// <summary>
    /// Created in OnActivateRoom, needed again in OnGameWin, destroyed by cleanup.
    /// </summary>
    CutsceneActorVellindoria VellindoriaActor = null;
    bool IsCutsceneEnabled = false;

    /// <summary>
    /// Assigned only in CleanupBeforeRestart.
    /// </summary>
    Animator GatesAnimator;
    
    protected override void Awake ()
    {
        base.Awake ();
    }

    public override void CleanupBeforeRestart ()
    {
        base.CleanupBeforeRestart ();
                
        if (VellindoriaActor)
        {
            Destroy(VellindoriaActor.gameObject);
            VellindoriaActor = null;
        }
        
        // Needs an active object named "Gates" in the scene; GameObject.Find returns null when
        // there is none.
        GameObject GatesObject = GameObject.Find("Gates");
        GatesAnimator = GatesObject.GetComponent<Animator>();
        // Resets the gates to "Idle", so a restart leaves neither the wiggle nor the open state
        // playing.
        GatesAnimator.Play("Idle");
    }
    
    protected override bool HasPrepareGame ()
    {
        // Records the flag for HasActivateRoom and HasGameWin; returning false skips the opening
        // sequence.
        IsCutsceneEnabled = !PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(GameLoader.CurrentMissionData.MissionId);

        return false;
    }

    protected override bool HasActivateRoom ()
    {
        // Fires only when the game's current room index is 3.
        return IsCutsceneEnabled && GameLoader.Game.CurrentRoomIndex == 3;
    }

    protected override IEnumerator OnActivateRoom ()
    {
        CutsceneActorHero playerHero = AttachPlayerHero(true);
        SceneCameraController sceneCamera = SceneCameraController.Instance;

        yield return (playerHero.Goto(new Vector3(75, 0, 0)));
        // Faces left by looking at a point one unit to the hero's left.
        playerHero.LookAt(playerHero.Hero.Position + Vector3.left);
        yield return sceneCamera.MoveToTarget(new SceneCameraController.WorldPointTarget(new Vector3(73, 0, 0)));       
        
        VellindoriaActor = SpawnActor(PrincessActorPrefab, new Vector3(65, 0, 0), Quaternion.identity, false) as CutsceneActorVellindoria;          
        yield return VellindoriaActor.Goto(new Vector3(71, 0, 0));
        VellindoriaActor.LookAt(playerHero.Hero.Position);

        yield return new WaitForSeconds(0.3f);
        // IsTalking is true only during her own lines and false during the hero's.
        VellindoriaActor.BodyAnimator.IsTalking = true;
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_8_VELLINDORIA_1"), VellindoriaActor.transform, CutsceneActorVellindoria.BubbleOffset, true, 3f);
        VellindoriaActor.BodyAnimator.IsTalking = false;             
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_8_BERSERKER_1"), playerHero.transform, CutsceneDirector.DefaultBubbleOffset, true, 3f);                
        VellindoriaActor.BodyAnimator.IsTalking = true;        
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_8_VELLINDORIA_2"), VellindoriaActor.transform, CutsceneActorVellindoria.BubbleOffset, true, 3f);        
        VellindoriaActor.BodyAnimator.IsTalking = false;        
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_8_BERSERKER_2"), playerHero.transform, CutsceneDirector.DefaultBubbleOffset, true, 3f);
        
        yield return VellindoriaActor.Goto(new Vector3(72, 0, 6));        
        // Keeps playing until OnGameWin calls StopSpecial1Animation.
        VellindoriaActor.StartSpecial1Animaton();

        sceneCamera.SetTarget(playerHero.Hero);

        GatesAnimator.Play("GateWiggle");
    }

    protected override bool HasGameWin ()
    {
        return IsCutsceneEnabled;
    }

    protected override IEnumerator OnGameWin ()
    {
        CutsceneActorHero playerHero = AttachPlayerHero(true);
        SceneCameraController sceneCamera = SceneCameraController.Instance;

        yield return playerHero.Goto(new Vector3(75, 0, 4.8f));
        playerHero.LookAt(new Vector3(70, 0, 4.8f));        
        yield return sceneCamera.MoveToTarget(new SceneCameraController.WorldPointTarget(new Vector3(72, 0, 0)));

        // Requires that OnActivateRoom ran this session, since that is the only place
        // VellindoriaActor is assigned.
        VellindoriaActor.StopSpecial1Animation();
        yield return new WaitForSeconds(0.5f);

        yield return VellindoriaActor.Goto(new Vector3(69, 0, 4.6f));
        VellindoriaActor.LookAt(playerHero.Hero.Position);

        GatesAnimator.Play("GateOpen");
        // Gives "GateOpen" four seconds before the cutscene ends.
        yield return new WaitForSeconds(4);
    }
}
