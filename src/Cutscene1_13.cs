/*
 * Plays a win cutscene for this mission while it is still unaccomplished. The hero speaks, walks
 * right to x = 64 and the camera pans. A spawned assassin then runs a scripted search, says two
 * lines and moves off to x = 63. HasPrepareGame always returns false, so no opening cutscene runs;
 * it only records the flag that HasGameWin returns.
 */
using UnityEngine;
using System.Collections;

public class Cutscene1_13 : CutsceneDirector
{
    public GameObject AssassinActorPrefab;    

    private bool IsCutsceneEnabled = false;

    
    protected override void Awake ()
    {
        base.Awake ();
    }
    
    
    public override void CleanupBeforeRestart ()
    {
        base.CleanupBeforeRestart ();
    }

    protected override bool HasPrepareGame ()
    {
        // Stored for HasGameWin; the return below keeps the opening sequence off in every case.
        IsCutsceneEnabled = !PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(GameLoader.CurrentMissionData.MissionId);

        return false;
    }

    protected override bool HasGameWin ()
    {
        return IsCutsceneEnabled;
    }

    protected override IEnumerator OnGameWin ()
    {
        CutsceneActorHero playerHero = AttachPlayerHero(true);
        SceneCameraController sceneCamera = SceneCameraController.Instance;

        yield return new WaitForSeconds(1.5f);

        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_9_BERSERKER_1"), playerHero.transform, CutsceneDirector.DefaultBubbleOffset, true, 3f);
                
        // -1 has every bit set, so used as a layer mask it admits all layers for this walk.
        playerHero.Hero.SetWalkableLayers(-1);
        // Keeps the hero's current z, so the walk runs straight along x.
        yield return playerHero.Goto(new Vector3(64, 0, playerHero.transform.position.z));

        yield return sceneCamera.MoveToTarget(new SceneCameraController.WorldPointTarget(new Vector3(50, 0, 0)));

        CutsceneActorAssassin assassin = SpawnActor(AssassinActorPrefab, new Vector3(38, 0, 4), Quaternion.identity, true) as CutsceneActorAssassin;
        yield return assassin.Goto(new Vector3(46, 0, 0));

        // Faces right by looking at a point one unit to its right.
        assassin.LookAt(assassin.transform.position + Vector3.right);
        yield return assassin.PlayCustomAnimationAndWait("squat_right", false);
        yield return new WaitForSeconds(0.5f);

        yield return assassin.BlinkTo(new Vector3(47, 0, -4), Vector3.right);        
        yield return assassin.PlayCustomAnimationAndWait("search_right", false);

        yield return assassin.Goto(new Vector3(51, 0, -1));
        yield return assassin.PlayCustomAnimationAndWait("turnback_right", false);

        // Passing true makes CutsceneActorCharacter.Goto use RunSpeed and set the running flag.
        yield return assassin.Goto(new Vector3(54, 0, 1), true);        
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_9_ASSASSIN_1"), assassin.transform, CutsceneDirector.DefaultBubbleOffset, true, 3f);                
        yield return new WaitForSeconds(0.5f);
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_9_ASSASSIN_2"), assassin.transform, CutsceneDirector.DefaultBubbleOffset, true, 3f);                       

        yield return assassin.Goto(new Vector3(63, 0, 1));                
    }

}
