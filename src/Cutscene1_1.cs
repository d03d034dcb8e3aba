/*
 * Runs this mission's opening and win cutscenes, but only while the active hero has not yet
 * accomplished the mission. The opening spawns a boxed yeti and three trolls, walks the hero in,
 * and plays dialogue bubbles. It then hands the trolls back to the game and holds back regular
 * enemy spawning until none of them is left alive. The win sequence walks the hero to the box and
 * waits for a click on the yeti. It then plays three attacks that end in the box crash. HasGameWin
 * returns the flag that HasPrepareGame stores, so it stays false unless HasPrepareGame ran first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cutscene1_1 : CutsceneDirector
{    
    public GameObject YetiInBoxPrefab;    

    /// <summary>
    /// Set in HasPrepareGame and read by HasGameWin, so both sequences are skipped once the mission
    /// is accomplished.
    /// </summary>
    private bool IsCutsceneEnabled = false;
    private CutsceneActorAnimated YetiInBoxActor = null;
    /// <summary>
    /// Trolls spawned in OnPrepareGame; PauseSpawnWhileTrollsNotDead prunes this list as they die,
    /// and cleanup sets it to null.
    /// </summary>
    private List<CutsceneActorEnemy> SpawnedTrolls = null;    
    /// <summary>
    /// Used both to spawn the yeti and, in OnGameWin, as the point the hero turns to face.
    /// </summary>
    private Vector3 YetiInBoxPosition = new Vector3(5.5f, 0, 6);    
    /// <summary>
    /// Assigned only at the end of OnPrepareGame; cleanup uses it to tell whether spawning may have
    /// been paused.
    /// </summary>
    private Coroutine SuppressEnemiesSpawningCoroutine = null;


    public override void CleanupBeforeRestart ()
    {
        base.CleanupBeforeRestart ();

        if (YetiInBoxActor)
        {
            Object.Destroy(YetiInBoxActor.gameObject);
            YetiInBoxActor = null;
        }

        if (SpawnedTrolls != null && SpawnedTrolls.Count > 0)
        {
            foreach (var troll in SpawnedTrolls)
            {
                if (troll && troll.gameObject)
                {
                    // Destroying the actor component triggers CutsceneActorBase.OnDestroy, which
                    // calls Dettach on it.
                    Object.Destroy(troll);
                }
            }
            SpawnedTrolls = null;
        }      

        // A running suppression coroutine may have left the spawner stopped, so stopping it also
        // resumes spawning.
        if (SuppressEnemiesSpawningCoroutine != null)
        {
            StopCoroutine(SuppressEnemiesSpawningCoroutine);

            if (GameLoader.Game && GameLoader.Game.EnemySpawner)
            {
                GameLoader.Game.EnemySpawner.ResumeSpawn();
            }
        }          
    }

    protected override bool HasPrepareGame ()
    {
        // True while the active hero has not accomplished this mission; the same check gates the
        // win sequence.
        IsCutsceneEnabled = !PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(GameLoader.CurrentMissionData.MissionId);

        return IsCutsceneEnabled;
    }

    protected override IEnumerator OnPrepareGame ()
    {
        CutsceneActorHero playerActor = AttachPlayerHero(true);
        SceneCameraController sceneCamera = SceneCameraController.Instance;        

        YetiInBoxActor = SpawnActor(YetiInBoxPrefab, YetiInBoxPosition, Quaternion.identity, false) as CutsceneActorAnimated;
        YetiInBoxActor.PlayAnimation("idle", true);
        
        // Capacity 3 matches the three trolls added below.
        SpawnedTrolls = new List<CutsceneActorEnemy>(3);
        SpawnedTrolls.Add(SpawnEnemy("troll", "skin1", 1, null, new Vector3(7f, 0, 3.5f)));
        SpawnedTrolls.Add(SpawnEnemy("troll", "skin1", 1, null, new Vector3(5.3f, 0, 2.3f)));
        SpawnedTrolls.Add(SpawnEnemy("troll", "skin1", 1, null, new Vector3(5, 0, 4)));        

        // Uses the hero's position before the teleport below, so the trolls face where the hero
        // stood at spawn time.
        foreach (var troll in SpawnedTrolls)
        {
            troll.LookAt(playerActor.Hero.Position);
        }     

        playerActor.TeleportTo(new Vector3(-13f, 0, 0), Vector3.right);
        sceneCamera.ForceSetPosition(new Vector3(-4.5f, 0, 0));

        yield return playerActor.Goto(new Vector3(-2f, 0, 0));        

        // Combines the camera pan and the first bubble into one enumerator, which the loop below
        // steps once per yield.
        Common.States.MultipleEnumerators enumers = new Common.States.MultipleEnumerators();
        enumers.Add(sceneCamera.MoveToTarget(new SceneCameraController.WorldPointTarget(new Vector3(2, 0, 0))));
        enumers.Add(ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_1_BERSERKER_1"), playerActor.Hero.transform, CutsceneDirector.DefaultBubbleOffset, true, 2));

        while (enumers.MoveNext())
        {
            yield return enumers.Current;
        }

        playerActor.PlayCustomAnimation("wtf_right", true);
        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_1_BERSERKER_2"), playerActor.Hero.transform, CutsceneDirector.DefaultBubbleOffset, true, 2.6f);

        // PlayCustomAnimation raised this flag and the animator's finished event clears it, so the
        // trolls react only after "wtf_right" ends.
        while (playerActor.IsPlayingCustomAnimation)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(0.5f);

        foreach (var troll in SpawnedTrolls)
        {
            // Staggers each troll by 0.1 to 0.2 seconds so they do not rage in the same frame.
            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));

            troll.PlayCustomAnimation("rage_right", true);
            // Dettach turns the troll's AI back on and re-enables its collider if it had one
            // before Attach.
            troll.Dettach();        //return troll to the game
        }

        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_1_YETI_1"), YetiInBoxActor.transform, CutsceneDirector.DefaultBubbleOffset, true, 3f);        
        sceneCamera.SetTarget(playerActor.Hero);

        // Started only after the trolls are released, so spawning is held back just for the fight
        // with them.
        SuppressEnemiesSpawningCoroutine = StartCoroutine(PauseSpawnWhileTrollsNotDead());        
    }

    /// <summary>
    /// Each frame, drops trolls whose actor or enemy controller is gone or dead, then calls
    /// StopSpawn while any remain. Once the list is empty, it resumes spawning, but only if the
    /// game is still in progress. For example, after two of the three trolls die, one entry is left
    /// and spawning stays stopped.
    /// </summary>
    IEnumerator PauseSpawnWhileTrollsNotDead()
    {
        while (true)
        {
            // Also catches trolls whose actor component was destroyed by cleanup.
            SpawnedTrolls.RemoveAll(troll =>
            {
                return !troll || !troll.Enemy || troll.Enemy.IsDead();
            });

            if (SpawnedTrolls.Count == 0)
            {
                break;
            }

            // Repeated every frame while trolls remain, so spawning stays stopped even if it is
            // resumed elsewhere in between.
            if (GameLoader.Game && GameLoader.Game.EnemySpawner)
            {
                GameLoader.Game.EnemySpawner.StopSpawn();
            }

            yield return new WaitForEndOfFrame();
        }

        if (GameLoader.Game && GameLoader.Game.IsGameInProgress)
        {
            GameLoader.Game.EnemySpawner.ResumeSpawn();
        }
    }

    protected override bool HasGameWin ()
    {
        return IsCutsceneEnabled;
    }

    protected override IEnumerator OnGameWin ()
    {
        CutsceneActorHero playerActor = AttachPlayerHero(true);
        SceneCameraController sceneCamera = SceneCameraController.Instance;

        yield return playerActor.Goto(new Vector3(1, 0, 3));
        playerActor.LookAt(YetiInBoxPosition);       
        yield return sceneCamera.MoveToTarget(new SceneCameraController.WorldPointTarget(new Vector3(3, 0, 0)));

        CutsceneBubble bubble = ShowBubbleMessage(CymeVik.Localization.LocalizedString("CUTSCENE1_1_YETI_2"), YetiInBoxActor.transform, CutsceneDirector.DefaultBubbleOffset, false);

        // Blocks until the player clicks the yeti, while the bubble shown above stays on screen.
        yield return WaitForClickOnActor(YetiInBoxActor);

        yield return playerActor.Goto(new Vector3(3.5f, 0, 5));
        playerActor.LookAt(YetiInBoxPosition);       

        // Three attacks, each followed by 0.5 s; the yeti plays "hit" after the first two, and the
        // box crash follows the third.
        playerActor.Hero.StartAttack();
        yield return new WaitForSeconds(0.5f);
        yield return YetiInBoxActor.PlayAnimationAndWait("hit");
        playerActor.Hero.StartAttack();
        yield return new WaitForSeconds(0.5f);
        yield return YetiInBoxActor.PlayAnimationAndWait("hit");        
        playerActor.Hero.StartAttack();
        yield return new WaitForSeconds(0.5f);

        // Hidden here, then passed as the last argument of the final bubble call.
        bubble.Hide();
        yield return YetiInBoxActor.PlayAnimationAndWait("box crash");        

        yield return ShowBubbleMessageForSeconds(CymeVik.Localization.LocalizedString("CUTSCENE1_1_YETI_3"), YetiInBoxActor.transform, CutsceneDirector.DefaultBubbleOffset, false, 2.5f, bubble);
    }
}
