/*
 * Base class for level cutscenes. Subclasses override Has/On pairs for four moments: before start,
 * prepare, win and room activation. Each public Play method runs its pair through
 * PlayCutsceneInternal, driven by a RecursiveEnumerator. While a cutscene runs the HUD is hidden.
 * Actors attached or spawned with auto, and bubbles created here, are tracked and destroyed when
 * the cutscene finishes. WaitForClickOnActor switches on click handling, and Update then raycasts
 * mouse or touch input to pick the clicked actor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common.States;

public class CutsceneDirector : MonoBehaviour
{
    private delegate bool HasCutsceneDelegate();
    private delegate IEnumerator OnCutsceneDelegate();

    protected static Vector3 DefaultBubbleOffset = new Vector3(0f, 2.5f, 0f);

    /// <summary>
    /// Gates input handling in Update. It is true only while WaitForClickOnActor waits, and each
    /// wait restores its earlier value.
    /// </summary>
    private bool IsProcessingTouches = false;
    private Camera GameCamera = null;
    /// <summary>
    /// Actors registered with auto set. FreeAllActors destroys them at cutscene end, and FreeActor
    /// drops one early.
    /// </summary>
    private List<CutsceneActorBase> AttachedActors = new List<CutsceneActorBase>();
    /// <summary>
    /// Holds each bubble newly instantiated by ShowBubbleMessage. Reused bubbles are not added a
    /// second time.
    /// </summary>
    private List<CutsceneBubble> AllBubbles = new List<CutsceneBubble>();

    public virtual void CleanupBeforeRestart()
    {
    }

    public IEnumerator PlayBeforeGameStart()
    {
        // Re-yields every value the engine produces, so a caller can run this as an ordinary
        // coroutine.
        var enumer = new RecursiveEnumerator(PlayCutsceneInternal(OnBeforeGameStart, HasBeforeGameStart)).Engine();
        while (enumer.MoveNext())
        {
            yield return enumer.Current;
        }
    }

    public IEnumerator PlayPrepareGame()
    {
        var enumer = new RecursiveEnumerator(PlayCutsceneInternal(OnPrepareGame, HasPrepareGame)).Engine();
        while (enumer.MoveNext())
        {
            yield return enumer.Current;
        }
    }

    public IEnumerator PlayGameWin()
    {
        var enumer = new RecursiveEnumerator(PlayCutsceneInternal(OnGameWin, HasGameWin)).Engine();
        while (enumer.MoveNext())
        {
            yield return enumer.Current;
        }
    }

    public IEnumerator PlayActivateRoom()
    {
        var enumer = new RecursiveEnumerator(PlayCutsceneInternal(OnActivateRoom, HasActivateRoom)).Engine();
        while (enumer.MoveNext())
        {
            yield return enumer.Current;
        }
    }

    protected virtual void Awake()
    {
        // Cached so that ProcessTouchColliders builds its rays from the main camera.
        GameCamera = Camera.main;
    }

    /// <summary>
    /// The default false makes PlayCutsceneInternal skip the cutscene and leave the HUD alone.
    /// Subclasses return true where they override the matching On method.
    /// </summary>
    protected virtual bool HasPrepareGame()
    {
        return false;
    }

    protected virtual IEnumerator OnPrepareGame()
    {
        yield return 0;
    }

    protected virtual bool HasBeforeGameStart()
    {
        return false;
    }

    protected virtual IEnumerator OnBeforeGameStart()
    {
        yield return 0;
    }

    protected virtual bool HasGameWin()
    {
        return false;
    }

    protected virtual IEnumerator OnGameWin()
    {
        yield return 0;
    }

    protected virtual bool HasActivateRoom()
    {
        return false;
    }

    protected virtual IEnumerator OnActivateRoom()
    {
        yield return 0;
    }

    protected CutsceneBubble ShowBubbleMessage(string message, Transform targetAnchor, Vector3 targetOffset, bool followTarget, CutsceneBubble oldBubble = null)
    {
        CutsceneBubble result = null;
        // A null or already destroyed bubble fails Unity's bool check, so a new one is made from
        // the UI prefab. Otherwise the given bubble is reused.
        if (!oldBubble)
        {
            var go = (GameObject)Instantiate(GameLoader.Game.UI.CutsceneBubblePrefab);
            go.transform.parent = GameLoader.Game.UI.CutsceneBubblesContainer;
            // Assigning transform.parent keeps world scale, which can change the local scale under
            // a scaled container, so it is reset here.
            go.transform.localScale = Vector3.one;
            result = go.GetComponent<CutsceneBubble>();
            AllBubbles.Add(result);
        }
        else
        {
            result = oldBubble;
        }
        result.ShowMessage(message, targetAnchor, targetOffset, followTarget);

        return result;
    }

    protected IEnumerator ShowBubbleMessageForSeconds(string message, Transform targetAnchor, Vector3 targetOffset, bool followTarget, float duration, CutsceneBubble oldBubble = null)
    {
        var bubble = ShowBubbleMessage(message, targetAnchor, targetOffset, followTarget, oldBubble);
        var startTime = Time.timeSinceLevelLoad;
        // Uses level time. A duration of 2 started at 10.0 hides the bubble on the first frame at
        // or after 12.0. A zero or negative duration hides it without waiting a frame.
        while (Time.timeSinceLevelLoad < startTime + duration)
        {
            yield return 0;
        }
        bubble.Hide();
        bubble = null;
    }

    protected void FreeActor(CutsceneActorBase actor)
    {
        AttachedActors.Remove(actor);
        // Destroys only the actor component; its GameObject, such as the player's hero, remains.
        Destroy(actor);
    }

    protected CutsceneActorHero AttachPlayerHero(bool auto = true)
    {
        GameObject playerHeroGo = GameLoader.Game.SpawnedPlayer.gameObject;
        // If the component is already present, logs an error and returns it without calling Attach
        // again or tracking it.
        if(playerHeroGo.GetComponent<CutsceneActorHero>())
        {
            Debug.LogError("Player's hero actor is already attached!");
            return playerHeroGo.GetComponent<CutsceneActorHero>();
        }
        CutsceneActorHero heroActor = playerHeroGo.AddComponent<CutsceneActorHero>();
        heroActor.Attach();
        // With auto false the caller owns the actor, and FreeAllActors will not destroy it.
        if(auto)
        {
            AttachedActors.Add(heroActor);
        }
        return heroActor;
    }

    protected CutsceneActorBase SpawnActor(GameObject prefab, Vector3 position, Quaternion rotation, bool auto = true)
    {
        GameObject actorGo =(GameObject) Instantiate(prefab, position, rotation);
        CutsceneActorBase actor = actorGo.GetComponent<CutsceneActorBase>();
        actor.Attach();
        if (auto)
        {
            AttachedActors.Add(actor);
        }
        return actor;
    }

    protected CutsceneActorEnemy SpawnEnemy(string enemyId, string skinName, int level, SpawnerInfo spawner, Vector3 spawnPositionOffset, bool excludedFromRewards = false, bool auto = true)
    {
        var packMember = new MissionsDB.PackMember() { EnemyId = enemyId,
                                                        SkinName = skinName, 
                                                        Level = level };
        BaseEnemyController enemyController = GameLoader.Game.EnemySpawner.SpawnEnemy(packMember, spawner, spawnPositionOffset);
        enemyController.ExcludedFromRewards = excludedFromRewards;
        // The actor is a component added to the spawned enemy, so cleanup removes only this
        // component and leaves the enemy.
        CutsceneActorEnemy enemyActor = enemyController.gameObject.AddComponent<CutsceneActorEnemy>();
        enemyActor.Attach();
        if (auto)
        {
            AttachedActors.Add(enemyActor);
        }
        return enemyActor;
    }

    protected IEnumerator WaitForClickOnActor(CutsceneActorBase actor)
    {
        // Clicks are found by physics raycasts, so an actor without a collider logs an error and
        // the wait ends at once.
        if(actor.GetComponent<Collider>())
        {
            actor.EnableCollider(true);
            actor.EnableClickMeIndicator(true);
            var oldIsProcessingTouches = IsProcessingTouches;
            IsProcessingTouches = true;
            // The previous handler is saved and put back after the click, so the temporary one
            // does not outlive the wait.
            var oldOnClick = actor.OnClick;
            var clicked = false;
            actor.OnClick = () => clicked = true;
            while(!clicked)
            {
                yield return 0;
            }
            actor.OnClick = oldOnClick;
            IsProcessingTouches = oldIsProcessingTouches;
            actor.EnableCollider(false);
            actor.EnableClickMeIndicator(false);
        }
        else
        {
            Debug.LogError("WaitForClickOnActor: Actor '" + actor.name + "' has no collider!");
        }
    }

    protected void FreeAllActors()
    {
        if(AttachedActors.Count > 0)
        {
            foreach(var actor in AttachedActors)
            {
                Destroy(actor);
            }
            AttachedActors = new List<CutsceneActorBase>();
        }

        // Bubbles may already have been destroyed elsewhere, hence the liveness check before each
        // Destroy.
        if(AllBubbles.Count > 0)
        {
            foreach(var bubble in AllBubbles)
            {
                if(bubble && bubble.gameObject)
                {
                    Destroy(bubble.gameObject);
                }
            }
            AllBubbles = new List<CutsceneBubble>();
        }
    }

    private IEnumerator PlayCutsceneInternal(OnCutsceneDelegate playDelegate, HasCutsceneDelegate hasDelegate)
    {
        if(hasDelegate())
        {
            var hudVisibility = GameLoader.Game.UI.HUD.IsEnabled;
            GameLoader.Game.UI.HUD.SetHudVisibility(false);

            // Actor cleanup and HUD restore run only after the cutscene's enumerator finishes.
            yield return playDelegate();
            FreeAllActors();

            GameLoader.Game.UI.HUD.SetHudVisibility(true);
        }
    }

    protected void Update()
    {
        if(IsProcessingTouches)
        {
            // Desktop reacts on every frame the left mouse button is held, not just on the press.
            // iPhone and Android check touches instead.
            if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            {
                if(Input.GetMouseButton(0))
                {
                    ProcessTouchColliders(Input.mousePosition);
                }
            }
            else
            {
                foreach(var touch in Input.touches)
                {
                    // Stops at the first touch that reaches a clickable actor, so at most one
                    // OnClick fires per frame.
                    if(isTouchedPhase(touch.phase) && ProcessTouchColliders(touch.position))
                    {
                        break;
                    }
                }
            }
        }
    }

    private bool isTouchedPhase(TouchPhase phase)
    {
        return phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
    }

    private bool ProcessTouchColliders(Vector3 touchPosition)
    {
        // Screen pixels become clamped 0..1 viewport coordinates. For example, x 480 on a 960-wide
        // screen gives 0.5.
        var ray = GameCamera.ViewportPointToRay(new Vector3(Mathf.Clamp01(touchPosition.x/Screen.width),
            Mathf.Clamp01(touchPosition.y/Screen.height)));
        float enter;
        // The ray's crossing of the y=0 plane is the reference point. Among all actors hit, the
        // one whose collider bounds centre lies nearest it wins.
        Plane plane = new Plane(Vector3.up, Vector3.zero);
        plane.Raycast(ray, out enter);

        Vector3 rayPoint = ray.GetPoint(enter);
        CutsceneActorBase actorToClick = null;
        float minSqrDistance = .0f;
        var raycastHits = Physics.RaycastAll(ray);
        foreach (var hit in raycastHits)
        {
            var actor = hit.collider.GetComponent<CutsceneActorBase>();
            // Only actors with an OnClick handler set are candidates.
            if(actor && actor.OnClick != null)
            {
                var colliderCenter = hit.collider.bounds.center;
                var sqrMagnitude = (colliderCenter - rayPoint).sqrMagnitude;
                // The first candidate is always taken and later ones only if strictly nearer, so
                // ties keep the earlier hit.
                if(!actorToClick || minSqrDistance > sqrMagnitude)
                {
                    actorToClick = actor;
                    minSqrDistance = sqrMagnitude;
                }
            }
        }
        if(actorToClick != null)
        {
            actorToClick.OnClick();
            return true;
        }
        return false;
    }
}
