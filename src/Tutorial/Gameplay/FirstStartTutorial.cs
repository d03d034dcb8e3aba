/*
 * Runs the first-play walkthrough as a single coroutine. It blocks input and shows a welcome
 * window, then guides the player to a move marker and teaches attacking: with the joystick by
 * entering an attacking state, with the command pad by targeting a stationary spawned troll. After
 * that the player clears a wave, reads about the special buttons and survives the remaining waves.
 * Most waits step an inner enumerator by hand so IsSkipped can be polled every frame; a skip logs
 * an event and runs TutorialDone, which closes the tutorial, ends the welcome level and sets an
 * empty next state.
 */
using System;
using System.Collections;
using Common.States;

namespace Tutorial.Gameplay
{
/// <summary>
/// Tutorial state whose context supplies the move marker, the troll mask prefab and the
/// ShowInfo/HideInfo popup; Start and DisableHud switch off the attack and special buttons, which
/// DoWork re-enables stage by stage.
/// </summary>
public class FirstStartTutorial : TutorialStateBase<GamePlayTutorial, GameTutorial>
{
    public FirstStartTutorial(GamePlayTutorial context)
        : base(context)
    {
    }

    public override IEnumerator DoWork()
    {
        // Input stays blocked until the first window is dismissed and the move highlights are in
        // place.
        GameLoader.Game.UI.HUD.Gamepad.Disable = true;
        GameLoader.Game.UI.HUD.SetAutoBattleButtonVisibility(false);
        FadeOutScreen.Instance.Show();
        // The window's enumerator is advanced manually instead of being yielded whole, so
        // IsSkipped is checked between its steps.
        IEnumerator enumerator = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_START"));
        while (enumerator.MoveNext())
        {
            if (IsSkipped)
            {
                // A skip logs the event, lets TutorialDone run to completion and ends this
                // coroutine; the same pattern guards the later waits, with a different event name
                // in the final stage.
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }

        // In joystick mode the joystick is pinned at (0.2, 0.2) and forced visible so the arrow
        // below has something to point at.
        if (GameLoader.Game.UI.HUD.SelectedControllMode == GamepadController.ControllMode.Joystick)
        {
            GameLoader.Game.UI.HUD.Gamepad.SetJoyStickPosition(new UnityEngine.Vector2(0.2f, 0.2f));
            GameLoader.Game.UI.HUD.Gamepad.ForceShowJoystick = true;
        }
        // Auto-aim is turned off only when the player carries a PlayerInputCommandpad; the same
        // check turns it back on after the specials step.
        if (GameLoader.Game.SpawnedPlayer.GetComponent<PlayerInputCommandpad>() != null)
        {
            GameLoader.Game.SpawnedPlayer.GetComponent<PlayerInputCommandpad>().TutorialAutoaimDisabled = true;
        }
        Context.MovePoint.SetActive(true);
        // One frame passes between activating the marker and switching on its mask highlights.
        yield return CoroutineContinue;
        SwitchMask(Mask.Hero, true);
        SwitchMask(Mask.MovePoint, true);
        if (GameLoader.Game.UI.HUD.SelectedControllMode == GamepadController.ControllMode.Joystick)
        {
            SwitchMask(Mask.MoveArea, true);
            ShowTargetArrow(GameLoader.Game.UI.HUD.Gamepad.jtSpriteCenter.transform);
        }
        GameLoader.Game.UI.HUD.Gamepad.Disable = false;
        if (GameLoader.Game.UI.HUD.SelectedControllMode == GamepadController.ControllMode.Joystick)
        {
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_MOVE"), null, true));
        }
        else
        {
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_MOVE_COMANDPAD"), null, true));
        }
        Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorShowJoy", string.Empty, 0L);

        // The marker position is captured once; the loop runs until the player is within 0.9 units
        // of it, so a player 3 units away keeps looping and one 0.85 away moves on.
        UnityEngine.Vector3 startPoint = Context.MovePoint.transform.position;
        while (UnityEngine.Vector3.Distance(startPoint, GameLoader.Game.SpawnedPlayer.transform.position) > 0.9)
        {
            UnityEngine.Vector3 vector = GameLoader.Game.UI.HUD.Gamepad.GetJoystickOffset();
            // Any joystick offset above 0.01 drops the highlights and hint as soon as the player
            // starts moving, while the loop still waits for arrival; these calls repeat every
            // frame that movement continues.
            if (vector.magnitude > 0.01)
            {
                SwitchMask(Mask.MoveArea, false);
                SwitchMask(Mask.MovePoint, false);
                SwitchMask(Mask.Hero, false);
                Context.HideInfo();
            }
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }

        // After a half-second pause the marker, popup, masks and forced joystick are all torn down
        // before the attack lesson.
        yield return WaitSecond.Wait(0.5f);

        Context.MovePoint.SetActive(false);
        Context.HideInfo();
        SwitchMask(Mask.MoveArea, false);
        SwitchMask(Mask.MovePoint, false);
        SwitchMask(Mask.Hero, false);
        HideInfo();

        if (GameLoader.Game.UI.HUD.SelectedControllMode == GamepadController.ControllMode.Joystick)
        {
            GameLoader.Game.UI.HUD.Gamepad.ForceShowJoystick = false;
        }

        // Both branches block input while the attack hint and highlights are shown, then unblock
        // it before waiting on the player.
        if (GameLoader.Game.UI.HUD.SelectedControllMode == GamepadController.ControllMode.Joystick)
        {
            GameLoader.Game.UI.HUD.Gamepad.Disable = true;
            GameLoader.Game.UI.HUD.Gamepad.SetAttackButtonEnabled(true);

            FadeOutScreen.Instance.Show();
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_ATTACK"), null));
            Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorShowHit", string.Empty, 0L);

            SwitchMask(Mask.Hero, true);
            SwitchMask(Mask.AttackButton, true);
            ShowTargetArrow(GameLoader.Game.UI.HUD.Gamepad.attackButton.transform);
            GameLoader.Game.UI.HUD.Gamepad.Disable = false;
            // The wait continues while the lambda holds, so this step ends on the first frame the
            // hero reports an attacking state.
            enumerator = WaitCondition.While(() => !GameLoader.Game.SpawnedPlayer.IsInAttackingState());
            while (enumerator.MoveNext())
            {
                if (IsSkipped)
                {
                    Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            SwitchMask(Mask.AttackButton, false);
            SwitchMask(Mask.Hero, false);
            HideInfo();
            yield return WaitSecond.Wait(0.5f);
        }
        else
        { 
            GameLoader.Game.UI.HUD.Gamepad.Disable = true;
            GameLoader.Game.UI.HUD.Gamepad.SetAttackButtonEnabled(true);

            FadeOutScreen.Instance.Show();
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_ATTACK_COMANDPAD"), null));
            Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorShowHit", string.Empty, 0L);

            SwitchMask(Mask.Hero, true);
            SwitchMask(Mask.AttackButton, true);

            // A single troll at level 0 with skin1 and no spawn delay is built by hand, and its
            // prefab is loaded before the spawner is asked for it.
            var trollPack = new MissionsDB.PackMember();
            trollPack.EnemyId = "Troll";
            trollPack.Level = 0;
            trollPack.SkinName = "skin1";
            trollPack.SpawnDelaySeconds = 0f;

            GameLoader.Instance.LoadEnemyPrefab(trollPack.EnemyId);
            UnityEngine.Vector3 position = GameLoader.Game.SpawnedPlayer.Position;
            // The troll appears at the player's x and y with z forced to 0.
            BaseEnemyController enemy = GameLoader.Game.EnemySpawner.SpawnEnemy(trollPack, null, new UnityEngine.Vector3(position.x, position.y, 0.0f));

            // The mask is parented to the troll at local zero so it follows it, and it observes
            // the troll's object; BlockMove keeps the troll in place while the player learns to
            // target it.
            UnityEngine.GameObject maskObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(Context.MaskForTrollPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
            maskObject.transform.parent = enemy.transform;
            maskObject.transform.localPosition = UnityEngine.Vector3.zero;
            FadeOutMaskInWorld mobMask = maskObject.GetComponent<FadeOutMaskInWorld>();
            mobMask.ObservedObject = enemy.gameObject;
            enemy.BlockMove = true;

            GameLoader.Game.UI.HUD.Gamepad.Disable = false;
            PlayerInputCommandpad commandpad = GameLoader.Game.SpawnedPlayer.GetComponent<PlayerInputCommandpad>();
            // The commandpad reference is captured once, and the step ends when it reports a
            // target.
            enumerator = WaitCondition.While(() => !commandpad.HasTarget);
            while (enumerator.MoveNext())
            {
                if (IsSkipped)
                {
                    Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            SwitchMask(Mask.AttackButton, false);
            SwitchMask(Mask.Hero, false);
            HideInfo();
            yield return WaitSecond.Wait(0.5f);
        }
        

        // The next wave is started and one frame passes before counting enemies.
        GameLoader.Game.EnemySpawner.StartNextWave();
        yield return CoroutineContinue;

        // The first wait covers the gap while no enemies are registered; the second lasts until
        // every enemy is gone.
        enumerator = WaitCondition.While(() => GameLoader.Game.AllEnemies.Count == 0);
        while (enumerator.MoveNext())
        {
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }

        enumerator = WaitCondition.While(() => GameLoader.Game.AllEnemies.Count > 0);
        while (enumerator.MoveNext())
        {
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }

        yield return WaitSecond.Wait(0.3f);
        // Input is blocked while all three special buttons are enabled and highlighted under the
        // specials window, then unblocked and unmasked after it closes.
        GameLoader.Game.UI.HUD.Gamepad.Disable = true;
        GameLoader.Game.UI.HUD.Gamepad.SetSpecial1ButtonEnabled(true);
        GameLoader.Game.UI.HUD.Gamepad.SetSpecial2ButtonEnabled(true);
        GameLoader.Game.UI.HUD.Gamepad.SetSpecial3ButtonEnabled(true);

        SwitchMask(new Mask[3] { Mask.Special1Button, Mask.Special2Button, Mask.Special3Button }, true);
        enumerator = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_SPECIALS"));
        Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorShowSpecials", string.Empty, 0L);
        while (enumerator.MoveNext())
        {
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }
        GameLoader.Game.UI.HUD.Gamepad.Disable = false;
        SwitchMask(new Mask[3] { Mask.Special1Button, Mask.Special2Button, Mask.Special3Button }, false);

        // The spawner gets two fewer than its wave count; with WavesCounts of 5 it receives 3.
        GameLoader.Game.EnemySpawner.AllowStartWaves(GameLoader.Game.EnemySpawner.WavesCounts - 2);
        if (GameLoader.Game.SpawnedPlayer.GetComponent<PlayerInputCommandpad>() != null)
        {
            GameLoader.Game.SpawnedPlayer.GetComponent<PlayerInputCommandpad>().TutorialAutoaimDisabled = false;
        }
        yield return CoroutineContinue;

        // For the rest of the fight, once health drops below a fifth of max health the player is
        // made immune; nothing in the loop lifts the immunity, so it lasts until the enemies are
        // cleared.
        while (GameLoader.Game.AllEnemies.Count > 0)
        {
            if (GameLoader.Game.SpawnedPlayer.Health / GameLoader.Game.SpawnedPlayer.MaxHealth < 0.2f)
            {
                GameLoader.Game.SpawnedPlayer.Hack_SetImmune(true);
            }

            if (IsSkipped)
            {
                // From this stage on a skip logs GPTutorStart instead of GPTutorSkip.
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorStart", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }
        // Immunity is removed only after the fight, and Hack_DontDie is called before the HUD is
        // disabled, hidden and the overlay fades.
        GameLoader.Game.SpawnedPlayer.Hack_SetImmune(false);
        GameLoader.Game.SpawnedPlayer.Hack_DontDie();
        GameLoader.Game.UI.HUD.Gamepad.Disable = true;
        DisableHud();
        GameLoader.Game.UI.HUD.SetHudVisibility(false);
        // The overlay alpha is animated with arguments 0, 1 and 3, and the next wait lasts as long
        // as that animation is in progress.
        FadeOutScreen.Instance.AnimatedChangeAlpha(0f, 1f, 3f);

        enumerator = WaitCondition.While(() => FadeOutScreen.Instance.AnimationAlphaInProgress);
        while (enumerator.MoveNext())
        {
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorStart", "Welcome Mission", 0L);
                yield return TutorialDone();
                yield break;
            }
            yield return CoroutineContinue;
        }

        // A skip here only breaks out of the loop, so TutorialDone runs exactly once whether the
        // final window is dismissed or skipped.
        enumerator = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_END"), 1f);
        Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorWellDone", string.Empty, 0L);
        while (enumerator.MoveNext())
        {
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorStart", "Welcome Mission", 0L);
                break;
            }
            yield return CoroutineContinue;
        }
        yield return TutorialDone();
        yield break;
    }

    /// <summary>
    /// Waits for FinishTutorial(GameTutorial.FirstStart) to complete before pointing the map's last
    /// mission at the welcome-dialog mission, ending the welcome level and setting an EmptyState as
    /// the next state.
    /// </summary>
    private IEnumerator TutorialDone()
    {
        yield return FinishTutorial(GameTutorial.FirstStart);
        TierMapPanel.LastMissionId = TierMapPanel.WelcomeDialogMissionId;
        GameLoader.EndWelcomeLevel();
        NextGameState = new EmptyState();
        yield break;
    }

    /// <summary>
    /// Runs the base start, then disables the attack and special buttons so only the steps in
    /// DoWork turn them back on.
    /// </summary>
    public override void Start()
    {
        base.Start();
        DisableHud();
    }

    /// <summary>
    /// Turns off the attack button and all three special buttons; Start calls it, and so does the
    /// ending sequence before the HUD is hidden.
    /// </summary>
    private void DisableHud()
    {
        GameLoader.Game.UI.HUD.Gamepad.SetAttackButtonEnabled(false);
        GameLoader.Game.UI.HUD.Gamepad.SetSpecial1ButtonEnabled(false);
        GameLoader.Game.UI.HUD.Gamepad.SetSpecial2ButtonEnabled(false);
        GameLoader.Game.UI.HUD.Gamepad.SetSpecial3ButtonEnabled(false);
    }
}
}
