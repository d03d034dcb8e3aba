/*
 * Scripts the first-start welcome mission as one long iterator. It opens with message windows,
 * then a goblin-tapping lesson, a totem spawned near the player, a room-change hint, a dodge
 * lesson against a troll's power hit, a special-attack lesson against spawned trolls, and closing
 * control hints. Most waits poll game state or step a nested enumerator by hand, and they check
 * IsSkipped on each step. A skip logs an analytics event and jumps to TutorialDone, which is also
 * the normal end. Lessons mostly pause the game, raise the fade and masks, enable the gamepad and
 * wait for one input, then undo those steps. The commandpad fetched for the goblin lesson is
 * reused by every later input check.
 */
using Connection;
using Common.States;
using UnityEngine;

namespace Tutorial.Gameplay
{
    /// <summary>
    /// Runs the FirstStart tutorial: DoWork drives the lesson, TutorialDone records completion and
    /// sets EmptyState as the next state, and Start prepares the HUD.
    /// </summary>
    public class FirstStartTutorial2 : TutorialStateBase<GamePlayTutorial, GameTutorial>
    {
        public FirstStartTutorial2(GamePlayTutorial context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns the whole lesson as one iterator; yielding CoroutineContinue between checks
        /// hands control back, so polling resumes on the following step while the game keeps
        /// running.
        /// </summary>
        public override System.Collections.IEnumerator DoWork()
        {
            // Opening setup: the pause popup's control mode, the gamepad and the auto-battle
            // button are turned off here; the control mode comes back only in the closing hints.
            GameLoader.Game.UI.pausePopup.ControlModeEnabled = false;
            GameLoader.Game.UI.HUD.Gamepad.Disable = true;
            GameLoader.Game.UI.HUD.SetAutoBattleButtonVisibility(false);
            FadeOutScreen.Instance.Show();
            // Message windows are stepped with MoveNext instead of being yielded directly, so
            // IsSkipped can be checked between steps; most timed and conditional waits below use
            // the same wrapper.
            var co = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_START1"));
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    // On skip: log the skip under the mission label, run the finishing sequence,
                    // then yield break so no later lesson step runs after the tutorial has been
                    // finished.
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }
            co = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_START2"));
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            FadeOutScreen.Instance.Hide();
            yield return CoroutineContinue;

            // создадим 2 моба
            for (int i = 0; i < 2; i++)
            {
                // Two waves are started one second apart, with a step between each start and its
                // wait; the one-second wait is skippable like the message windows.
                GameLoader.Game.EnemySpawner.StartNextWave();
                yield return CoroutineContinue;
                co = WaitSecond.Wait(1f);
                while (co.MoveNext())
                {
                    if (IsSkipped)
                    {
                        ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                        yield return TutorialDone();
                        yield break;
                    }
                    yield return CoroutineContinue;
                }
            }

            // Blocks until AllEnemies is empty, so both waves must be cleared before the next
            // batch is started.
            co = WaitCondition.While(() => GameLoader.Game.AllEnemies.Count > 0);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // создадим 3
            for (int i = 0; i < 3; i++)
            {
                // Same pattern with three waves; the lesson below looks for a goblin among
                // AllEnemies, and if none is there no mask or arrow is placed, yet the commandpad
                // wait still requires a goblin target.
                GameLoader.Game.EnemySpawner.StartNextWave();
                yield return CoroutineContinue;
                co = WaitSecond.Wait(1f);
                while (co.MoveNext())
                {
                    if (IsSkipped)
                    {
                        ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                        yield return TutorialDone();
                        yield break;
                    }
                    yield return CoroutineContinue;
                }
            }

            co = WaitSecond.Wait(1f);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // пауза игры до конца обучения
            GameLoader.Game.SetTutorPaused(true);

            FadeOutScreen.Instance.Show();

            // подсвечиваем в игре и жмём на моба
            SwitchMask(Mask.Hero, true);
            // Only the first enemy whose lower-cased UnitName equals goblin is marked, and break
            // stops the search there. The mask is parented to that enemy and reset to local zero
            // so it moves with it, and ObservedObject is pointed at the same enemy.
            foreach (var enemy in GameLoader.Game.AllEnemies)
            {
                if (enemy.UnitName.ToLower() == "goblin")
                {
                    var maskObject = (GameObject)Object.Instantiate(Context.MaskForTrollPrefab, Vector3.zero, Quaternion.identity);
                    maskObject.transform.parent = enemy.transform;
                    maskObject.transform.localPosition = Vector3.zero;
                    var mobMask = maskObject.GetComponent<FadeOutMaskInWorld>();
                    mobMask.ObservedObject = enemy.gameObject;

                    ShowTargetArrow(enemy.transform.position);
                    break;
                }
            }

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_ATTACK_COMANDPAD"), null, true), null);

            // The gamepad is enabled only for this tap. ResetTarget clears any earlier target, so
            // an enemy picked before the lesson cannot satisfy the wait below.
            GameLoader.Game.UI.HUD.Gamepad.Disable = false;
            var commandpad = GameLoader.Game.SpawnedPlayer.GetComponent<PlayerInputCommandpad>();
            commandpad.ResetTarget();
            // Completes only when the commandpad targets an enemy named goblin; tapping any other
            // enemy keeps the loop running.
            while (commandpad.TargetEnemy == null || commandpad.TargetEnemy.UnitName.ToLower() != "goblin")
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // Undo the lesson setup in turn: gamepad off again, game unpaused, popup, hero mask
            // and fade hidden.
            GameLoader.Game.UI.HUD.Gamepad.Disable = true;
            GameLoader.Game.SetTutorPaused(false);
            HideInfo();
            SwitchMask(Mask.Hero, false);
            FadeOutScreen.Instance.Hide();

            co = WaitCondition.While(() => GameLoader.Game.AllEnemies.Count > 0);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // One more wave is started, and the loop below waits until it has taken damage.
            GameLoader.Game.EnemySpawner.StartNextWave();
            yield return CoroutineContinue;

            // ждем попадания
            while (true)
            {
                // wasHit is recomputed from scratch on every step; any enemy below MaxHealth
                // counts as hit, and the loop exits on that step before looking at IsSkipped.
                bool wasHit = false;
                foreach (var enemy in GameLoader.Game.AllEnemies)
                {
                    if (enemy.Health < enemy.MaxHealth)
                    {
                        wasHit = true;
                        break;
                    }
                }
                if (wasHit)
                {
                    break;
                }
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // Totem spot: three units from the player toward the room centre on x, with z fixed at
            // -3. Example: centre x = 10 and player x = 4 give offsetX = +3 and x = 7; player x =
            // 12 gives -3 and x = 9.
            var Position = GameLoader.Game.SpawnedPlayer.Position;
            System.Single offsetX = 3f * ((GameLoader.Game.CurrentRoom.RoomCenter.position.x > Position.x) ? 1f : -1f);
            Position.x = Position.x + offsetX;
            Position.z = -3f;
        
            // The Totem prefab is loaded before SpawnEnemy uses the pack, which describes one
            // level-10 totem with no spawn delay.
            GameLoader.Instance.LoadEnemyPrefab("Totem");
            var totemPack = new MissionsDB.PackMember
            {
                EnemyId = "Totem",
                Level = 10,
                SpawnDelaySeconds = 0f
            };
            var totemUnit = GameLoader.Game.EnemySpawner.SpawnEnemy(totemPack, null, Position);

            // For up to five seconds, while the totem lives, every wounded enemy is healed back to
            // MaxHealth on each step; the loop leaves early once the totem is gone or dead.
            co = WaitSecond.Wait(5f);

            while (co.MoveNext())
            {
                // The null test plus Unity's implicit bool conversion also treats a destroyed
                // totem object as gone.
                if (totemUnit != null && totemUnit && !totemUnit.IsDead())
                {
                    // хилим моба, чтобы не потерялось время жизни на тотеме
                    // иначе максимальный удар от бабы разные на этом этапе
                    // миссии и может произойти смена состояния слишком рано
                    foreach (var enemy in GameLoader.Game.AllEnemies)
                    {
                        if (enemy.Health < enemy.MaxHealth)
                        {
                            enemy.Healing(enemy.MaxHealth - enemy.Health);
                        }
                    }
                }
                else
                {
                    break;
                }

                yield return CoroutineContinue;
            }

            // работа обучения по атаке по скрытым на экране врагам
            if (totemUnit != null && totemUnit && !totemUnit.IsDead())
            {
                // Viewport x runs from 0 at the left edge to 1 at the right. The totem counts as
                // on screen only between 0.1 and 0.9; at 0.95, for example, this whole lesson is
                // skipped and play moves to the next wait.
                Vector2 screenPos = Context.worldCamera.WorldToViewportPoint(totemUnit.transform.position);
                var onScreen = screenPos.x > 0.1 && screenPos.x < 0.9;

                if (onScreen)
                {

                    // пауза игры до конца обучения
                    GameLoader.Game.SetTutorPaused(true);

                    FadeOutScreen.Instance.Show();

                    // подсвечиваем в игре и жмём на моба
                    SwitchMask(Mask.Hero, true);
                    // This mask is placed at the totem's world position rather than parented to
                    // it, and ObservedObject is set to the totem.
                    var maskTotemObject = (GameObject)Object.Instantiate(Context.MaskForTrollPrefab, totemUnit.transform.position, Quaternion.identity);
                    var totemMask = maskTotemObject.GetComponent<FadeOutMaskInWorld>();
                    totemMask.ObservedObject = totemUnit.gameObject;

                    ShowTargetArrow(totemUnit.transform.position);

                    // The last argument is true when the totem sits in the left half of the
                    // viewport, e.g. at x = 0.3.
                    Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_ATTACK_COMANDPAD2"), null, screenPos.x < 0.5f), null);

                    commandpad.ResetTarget();
                    GameLoader.Game.UI.HUD.Gamepad.Disable = false;

                    // Exits only when the commandpad target is this exact totem instance.
                    while (commandpad.TargetEnemy == null || commandpad.TargetEnemy != totemUnit)
                    {
                        if (IsSkipped)
                        {
                            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                            yield return TutorialDone();
                            yield break;
                        }
                        yield return CoroutineContinue;
                    }

                    GameLoader.Game.UI.HUD.Gamepad.Disable = true;
                    GameLoader.Game.SetTutorPaused(false);
                    HideInfo();
                    SwitchMask(Mask.Hero, false);
                    FadeOutScreen.Instance.Hide();
                }
            }

            co = WaitCondition.While(() => GameLoader.Game.AllEnemies.Count > 0);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // блокирум возможность переходить в следующий раздел игры
            GameLoader.Game.UI.HUD.GoNextRoomButton.enabled = false;
            // The next-room button stays disabled through this one-second wait and is re-enabled
            // only after the fade and masks are up.
            co = WaitSecond.Wait(1f);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            FadeOutScreen.Instance.Show();

            SwitchMask(Mask.Hero, true);
            SwitchMask(Mask.RoomArrow, true);
            GameLoader.Game.UI.HUD.GoNextRoomButton.enabled = true;

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_ROOM_HINT"), null, true), null);

            // Waits for an exact Vector3 match between the commandpad's target position and the
            // centre of the current room trigger's bounds.
            while (commandpad.TargetPosition != GameLoader.Game.CurrentRoom.RoomTrigger.bounds.center)
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            SwitchMask(Mask.Hero, false);
            SwitchMask(Mask.RoomArrow, false);
            HideInfo();

            // Waits for as long as the current room component stays enabled.
            co = WaitCondition.While(() => GameLoader.Game.CurrentRoom.enabled);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // Switches the spawner to manual wave starts before the troll lesson begins.
            GameLoader.Game.EnemySpawner.ManualStartWaves = true;

            // Requires AllEnemies to hold at least one entry and its first entry to be a
            // TrollEnemyController; otherwise the index or the cast throws.
            var troll = (TrollEnemyController)GameLoader.Game.AllEnemies[0];

            // Power-hit handshake: request a power hit, then wait until the troll clears the flag
            // or dies. If the flag was cleared, request again and wait until IsChargingPowerHit
            // turns true.
            troll.WannaDoPowerHit = true;
            while (troll != null && troll && !troll.IsDead() && troll.WannaDoPowerHit)
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }
            if (troll != null && troll && !troll.IsDead() && !troll.WannaDoPowerHit)
            {
                troll.WannaDoPowerHit = true;
            }
            while (troll != null && troll && !troll.IsDead() && !troll.IsChargingPowerHit)
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // начинает в атаку идти, ставим точку лапкой
            if (troll != null && troll && !troll.IsDead() && troll.IsChargingPowerHit)
            {
                // Move point at the troll's position, lowered by 6 on x and by 2 on z. For
                // example, a troll at (10, 0, 5) gives a point at (4, 0, 3).
                Position = troll.Position;
                Position.x = Position.x - 6f;
                Position.z = Position.z - 2f;
                Context.MovePoint.transform.position = Position;
                Context.MovePoint.SetActive(true);
                // One step passes between activating the move point and raising the fade and
                // pause.
                yield return CoroutineContinue;

                FadeOutScreen.Instance.Show();

                // пауза игры до конца обучения
                GameLoader.Game.SetTutorPaused(true);

                SwitchMask(Mask.Hero, true);
                SwitchMask(Mask.MovePoint, true);

                Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_MOVE_COMANDPAD"), null, true), null);

                GameLoader.Game.UI.HUD.Gamepad.Disable = false;

                // Accepts a move order within 0.9 units of the point. For example, a target at
                // (4.5, 0, 3.5) lies about 0.71 away from (4, 0, 3) and passes, while (5, 0, 3) at
                // 1.0 does not.
                Vector3 startPoint = Context.MovePoint.transform.position;
                while (Vector3.Distance(startPoint, commandpad.TargetPosition) > 0.9)
                {
                    if (IsSkipped)
                    {
                        ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                        yield return TutorialDone();
                        yield break;
                    }
                    yield return CoroutineContinue;
                }

                GameLoader.Game.SetTutorPaused(false);
                GameLoader.Game.UI.HUD.Gamepad.Disable = true;
                HideInfo();
                SwitchMask(Mask.Hero, false);
                SwitchMask(Mask.MovePoint, false);
                FadeOutScreen.Instance.Hide();
                // After the move order the troll's PowerHitCooldown is set to 9999, and the move
                // point is hidden again.
                troll.PowerHitCooldown = 9999f;
                Context.MovePoint.SetActive(false);
            }

            // Waits out the current charge before the health watch begins.
            while (troll != null && troll && !troll.IsDead() && troll.IsChargingPowerHit)
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // ждем до 30 процентов
            while (troll != null && troll && troll.Health > 0.3 * troll.MaxHealth)
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // запускаем бубль бабы
            if (troll != null && troll && !troll.IsDead())
            {
                troll.BabbleController.Say(global::Gameplay.Scripts.Bubbles.CharacterBabble.Emotion1);
            }

            // теперь создаем мобов
            #region Mob_Logic
            MissionsDB.PackMember trollPack = new MissionsDB.PackMember
            {
                EnemyId = "Troll",
                Level = 4,
                SkinName = "skin1",
                SpawnDelaySeconds = 0f
            };
            // The Troll prefab is loaded first. Then CountMobsForJugger level-4 trolls are spawned
            // 2.5 units from the player, with the angle passed to Mathf.Cos and Mathf.Sin as
            // computed. step is 360 divided by the count, e.g. 4 mobs give 90; a count of zero
            // makes step infinite, but the loop then never runs.
            GameLoader.Instance.LoadEnemyPrefab(trollPack.EnemyId);
            float distance = 2.5f;
            float startAngle = 90f;
            float step = 360f / Context.CountMobsForJugger;

            for (int i = 0; i < Context.CountMobsForJugger; i++)
            {
                float angle = startAngle + i * step;
                var direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
                Vector3 deviation = GameLoader.Game.SpawnedPlayer.Position + direction * distance;
                GameLoader.Game.EnemySpawner.SpawnEnemy(trollPack, null, deviation);
            }
            #endregion
            co = WaitSecond.Wait(1f);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // Only Special1 is enabled for this lesson; Special2 and Special3 are explicitly
            // turned off.
            GameLoader.Game.UI.HUD.Gamepad.SetSpecial1ButtonEnabled(true);
            GameLoader.Game.UI.HUD.Gamepad.SetSpecial2ButtonEnabled(false);
            GameLoader.Game.UI.HUD.Gamepad.SetSpecial3ButtonEnabled(false);

            FadeOutScreen.Instance.Show();

            GameLoader.Game.SetTutorPaused(true);

            SwitchMask(Mask.Hero, true);
            SwitchMask(Mask.Special1Button, true);
            GameLoader.Game.UI.HUD.Gamepad.Disable = false;
            ShowTargetArrow(GameLoader.Game.UI.HUD.Gamepad.special1Button.transform);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_SPECIAL_ATTACK"), null), null);

            // Waits until the gamepad's raisedTrigger reports special1.
            while (GameLoader.Game.UI.HUD.Gamepad.raisedTrigger != GamepadController.RaisedTrigger.special1)
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            GameLoader.Game.SetTutorPaused(false);

            HideInfo();

            SwitchMask(Mask.Hero, false);
            SwitchMask(Mask.Special1Button, false);
            
            // г-барьера
            GameLoader.Game.SpawnedPlayer.StatusesContainer.AttachStatus(new CharacterStatusStatsModifier(-1, StatsDB.StatId.AttackPower, 100000.0f, 1f));

            co = WaitCondition.While(() => GameLoader.Game.AllEnemies.Count > 0);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // Closing hints: gamepad off, fade shown, then three message windows around the
            // options mask and the control hint bubble.
            GameLoader.Game.UI.HUD.Gamepad.Disable = true;
            
            FadeOutScreen.Instance.Show();

            co = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_CONTROL_HINT1"));
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // демонстрация контролей
            GameLoader.Game.UI.pausePopup.ControlModeEnabled = true;

            SwitchMask(Mask.Options, true);

            Context.ControlHitnBubble.SetActive(true);

            co = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_CONTROL_HINT2"));
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            Context.ControlHitnBubble.SetActive(false);

            SwitchMask(Mask.Options, false);

            // The attack and special buttons and the whole HUD are hidden before the last hint.
            DisableHud();
            GameLoader.Game.UI.HUD.SetHudVisibility(false);

            co = ShowMessageWindow("FIRST GAME", CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_FIRST_START_CONTROL_HINT3"));
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            FadeOutScreen.Instance.Hide();

            // Starts an alpha animation on the fade screen and waits while
            // AnimationAlphaInProgress stays true.
            FadeOutScreen.Instance.AnimatedChangeAlpha(0, 1, 3f);
            co = WaitCondition.While(() => FadeOutScreen.Instance.AnimationAlphaInProgress);
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorStart", "Welcome Mission");
                    yield return TutorialDone();
                    yield break;
                }
                yield return CoroutineContinue;
            }

            // Normal completion goes through the same TutorialDone as every skip path.
            yield return TutorialDone();
        }

        /// <summary>
        /// Shared exit for the normal end and every skip. It records the FirstStart tutorial
        /// through FinishTutorial, sets the tier map's LastMissionId to the welcome dialog mission,
        /// ends the welcome level and sets EmptyState as the next state.
        /// </summary>
        private System.Collections.IEnumerator TutorialDone()
        {
            yield return FinishTutorial(GameTutorial.FirstStart);

            TierMapPanel.LastMissionId = TierMapPanel.WelcomeDialogMissionId;

            GameLoader.EndWelcomeLevel();

            NextGameState = new EmptyState();
            yield break;
        }


        /// <summary>
        /// On entry the attack and special buttons are disabled, and a Play Games event is
        /// incremented by one.
        /// </summary>
        public override void Start()
        {
            base.Start();
            DisableHud();
            GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent("PLAY_GAMES_EVENT_ID", 1);
        }

        /// <summary>
        /// Turns off the attack button and all three special buttons; called from Start and again
        /// before the last control hint.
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
