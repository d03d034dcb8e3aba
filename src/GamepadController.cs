/*
 * Turns touch or mouse input into hero commands and keeps the combat HUD buttons in step with
 * their cooldowns. Update runs each frame only while a game is in progress, input is not disabled
 * and time is not paused. It sends input either to the joystick path or to the command-pad path.
 * The joystick path latches one finger inside the move-area collider and exposes its offset
 * through GetJoystickOffset. The command-pad path raycasts taps into the scene to pick an enemy or
 * a NavMesh point as the AI target. Button clicks store a single pending RaisedTrigger, which the
 * matching Get...ButtonPressed call consumes. The command pad and potion clicks act through the
 * hero passed to AttachPlayer.
 */
using System;
using UnityEngine;

/// <summary>
/// A controller for different mobile devices.
/// </summary>
public class GamepadController : MonoBehaviour
{
    /// <summary>
    /// Joystick reads touches in the move-area collider as an analog stick; any other mode goes
    /// through the command pad, which taps enemies or ground to set an AI target. AI is the mode
    /// while auto-battle is on. Count, the value read when no mode is saved yet, is None; Static
    /// is the joystick.
    /// </summary>
    public enum ControllMode
    {
        Joystick,
        Commandpad,
        AI,
        None,
        Count = None,
        Static = Joystick,
    }

    public enum RaisedTrigger
    {
        nothing,
        special1,
        special2,
        special3,
        specialEx
    }

    /// <summary>
    /// Radius, in UI world units, that the stick can travel from its start point. It is also the
    /// divisor that scales GetJoystickOffset to at most 1.
    /// </summary>
    [Range(1.0f, 2.0f)]
    public float maxCenterOffset = 1.0f;
    [Range(0.0001f, 1.0f)]
    public float cpCollidersDetectAccuracy = 0.2f;

    public UIWidget jtSpriteCenter;
    public UIWidget jtSpriteStick;
    public Camera uiCamera;
    public Camera gameCamera;
    public Collider2D moveAreaColliderJT;
    public GameObject moveAreaCPContainer;
    public GameObject[] moveAreaCPPotions;
    public GameObject[] moveAreaCPSpecials;

    public UIButton attackButton;
    public UIButton special1Button;
    public UIButton special2Button;
    public UIButton special3Button;
    public UIButton specialExButton;

    public UISprite attackButtonCooldownSprite;
    public UISprite special1ButtonCooldownSprite;
    public UISprite special2ButtonCooldownSprite;
    public UISprite special3ButtonCooldownSprite;
    public UISprite specialExButtonCooldownSprite;
    public UISprite specialExButtonFadeOutSprite;
    public GameObject specialExButtonChargeFullSprite;
    public UITweener SpecialExButtonReadyTween;

    public UITexture attackButtonIcon;
    public UITexture special1ButtonIcon;
    public UITexture special2ButtonIcon;
    public UITexture special3ButtonIcon;
    public UITexture specialExButtonIcon;

    public GameObject AutoAttackModeIndicator;
    public HudPotionButton[] PotionButtons;
    public GameObject PotionSlotFadeOutMask;

    /// <summary>
    /// Forces the joystick sprites to full opacity even when no finger is latched.
    /// </summary>
    private bool forceShowJoystick;
    public bool ForceShowJoystick
    {
        set
        {
            forceShowJoystick = value;
            UpdateJoystickVisibility(forceShowJoystick);
        }

        get
        {
            return forceShowJoystick;
        }
    }

    private ControllMode controllMode = ControllMode.Commandpad;
    private const int NO_FINGER_ID = -1;
    /// <summary>
    /// Finger id given to the left mouse button on platforms other than Android and iPhone, so the
    /// mouse goes through the same latch logic as touches.
    /// </summary>
    private const int MOUSE_TOUCH_ID = 100;
    private int fingerId = NO_FINGER_ID;
    private Vector2 joystickOffset = Vector2.zero;
    /// <summary>
    /// Last charges reported by the Update...Button methods. The click handlers raise a trigger
    /// only once the matching charge has reached 1.
    /// </summary>
    private float attackCharge = 1.0f;
    private float special1Charge = 1.0f;
    private float special2Charge = 1.0f;
    private float special3Charge = 1.0f;
    private float specialExCharge = 1.0f;

    private bool disable;
    public bool Disable
    {
        set
        {
            disable = value;
            UpdateJoystickVisibility(forceShowJoystick);
        }

        get
        {
            return disable;
        }
    }

    /// <summary>
    /// UI world point where the current joystick gesture began; the stick is drawn at startPosition
    /// plus joystickOffset.
    /// </summary>
    private Vector2 startPosition;
    private BaseHeroController playerController;
    public RaisedTrigger raisedTrigger = RaisedTrigger.nothing;
    /// <summary>
    /// Per-frame scratch state for updateJoystick: the chosen finger, its UI position, and whether
    /// new touches may still claim the move area.
    /// </summary>
    private bool checkMoveCollider;
    private int moveFingerId;
    private Vector2 moveTouchPos;

    public void AttachPlayer(BaseHeroController player)
    {
        playerController = player;

        if (playerController)
        {
            loadCombatButtonsIcons();
        }
    }

    /// <summary>
    /// Releases any latched finger and shows the joystick sprites only in Joystick mode. It also
    /// clears the hero's AI target and shows the auto-attack indicator for Commandpad or when
    /// autoFight is set.
    /// </summary>
    public void SelectControllMode(ControllMode mode, bool autoFight)
    {
        controllMode = mode;
        resetControlls();
        jtSpriteCenter.gameObject.SetActive(controllMode == ControllMode.Joystick);
        jtSpriteStick.gameObject.SetActive(controllMode == ControllMode.Joystick);

        if (playerController)
        {
            playerController.ResetAITarget();
        }

        AutoAttackModeIndicator.SetActive(mode == ControllMode.Commandpad || autoFight);
    }

    /// <summary>
    /// Maps the 2D offset onto x and z and divides by maxCenterOffset, so each component lies in
    /// [-1, 1]. For example, with maxCenterOffset 1.5, an offset of (1.5, 0) returns (1, 0, 0).
    /// </summary>
    public Vector3 GetJoystickOffset()
    {
        return new Vector3(joystickOffset.x / maxCenterOffset, 0.0f, joystickOffset.y / maxCenterOffset);
    }

    /// <summary>
    /// Unlike the specials, this reads the live button state, so it stays true for every frame the
    /// button is held.
    /// </summary>
    public bool GetAttackButtonPressed()
    {
        if (attackButton.state == UIButtonColor.State.Pressed)
        {
            return true;
        }

        return false;
    }

    public bool GetSpecial1ButtonPressed()
    {
        if (raisedTrigger == RaisedTrigger.special1)
        {
            raisedTrigger = RaisedTrigger.nothing;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Consumes the trigger, so it returns true once per click. Only one trigger is pending at a
    /// time, so a later click on another special replaces an unread one.
    /// </summary>
    public bool GetSpecial2ButtonPressed()
    {
        if (raisedTrigger == RaisedTrigger.special2)
        {
            raisedTrigger = RaisedTrigger.nothing;
            return true;
        }

        return false;
    }

    public bool GetSpecial3ButtonPressed()
    {
        if (raisedTrigger == RaisedTrigger.special3)
        {
            raisedTrigger = RaisedTrigger.nothing;
            return true;
        }

        return false;
    }

    public bool GetSpecialExButtonPressed()
    {
        if (raisedTrigger == RaisedTrigger.specialEx)
        {
            raisedTrigger = RaisedTrigger.nothing;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fill equals charge here, while the specials below use 1 - charge. The button responds only
    /// when charge is at least 1.
    /// </summary>
    public void UpdateAttackButton(float charge)
    {
        attackButtonCooldownSprite.fillAmount = charge;
        attackButton.enabled = (charge >= 1.0f);
        attackCharge = charge;
    }

    public void SetSpecial1ButtonEnabled(bool enabled)
    {
        special1Button.gameObject.SetActive(enabled);
        moveAreaCPSpecials[0].SetActive(!enabled);
    }

    public void SetSpecial2ButtonEnabled(bool enabled)
    {
        special2Button.gameObject.SetActive(enabled);
        moveAreaCPSpecials[1].SetActive(!enabled);
    }

    public void SetSpecial3ButtonEnabled(bool enabled)
    {
        special3Button.gameObject.SetActive(enabled);
        moveAreaCPSpecials[2].SetActive(!enabled);
    }

    public void SetSpecialExButtonEnabled(bool enabled)
    {
        specialExButton.gameObject.SetActive(enabled);
    }

    public void SetAttackButtonEnabled(bool enabled)
    {
        attackButton.gameObject.SetActive(enabled);
    }

    public void UpdateSpecial1Button(float charge)
    {
        // Lerp(1, 0, charge) equals 1 - charge, so the cooldown overlay shrinks as the skill
        // recharges. For example, charge 0.25 leaves 0.75 covered.
        special1ButtonCooldownSprite.fillAmount = Mathf.Lerp(1.0f, 0f, charge);
        special1Button.enabled = (charge >= 1.0f);
        special1Charge = charge;
    }

    public void UpdateSpecial2Button(float charge)
    {
        special2ButtonCooldownSprite.fillAmount = Mathf.Lerp(1.0f, 0f, charge);
        special2Button.enabled = (charge >= 1.0f);
        special2Charge = charge;
    }

    public void UpdateSpecial3Button(float charge)
    {
        special3ButtonCooldownSprite.fillAmount = Mathf.Lerp(1.0f, 0f, charge);
        special3Button.enabled = (charge >= 1.0f);
        special3Charge = charge;
    }

    public void UpdateSpecialExButton(float charge)
    {
        // Fills up with charge instead of draining. At full charge the overlays are hidden, the
        // full-charge sprite is shown and the ready tween starts. Dropping below full rewinds and
        // stops the tween.
        specialExButtonCooldownSprite.fillAmount = Mathf.Lerp(0.0f, 1f, charge);
        specialExButton.enabled = (charge >= 1.0f);
        specialExButtonFadeOutSprite.enabled = (charge < 1.0f);
        specialExButtonCooldownSprite.enabled = (charge < 1.0f);
        specialExButtonChargeFullSprite.SetActive(charge >= 1.0f);

        if (charge < 1.0f)
        {
            if (SpecialExButtonReadyTween.enabled)
            {
                SpecialExButtonReadyTween.ResetToBeginning();
                SpecialExButtonReadyTween.enabled = false;
            }
        }
        else
        {
            SpecialExButtonReadyTween.enabled = true;
        }

        specialExCharge = charge;
    }

    public void SetupPotionButton(int buttonIndex, HeroStats.EquippedPotionInfo potion)
    {
        // Indices at or past PotionButtons.Length are logged and ignored.
        if (buttonIndex >= PotionButtons.Length)
        {
            Debug.LogError("Wrong potion index!");
            return;
        }

        // The potion-area placeholder is shown exactly when SetPotion reports the slot as not
        // visible.
        bool potionSlotVisible = PotionButtons[buttonIndex].SetPotion(potion);
        moveAreaCPPotions[buttonIndex].SetActive(!potionSlotVisible); // Used just as a placeholder for other buttons
    }

    public void UpdatePotionButton(int buttonIndex, float charge)
    {
        if (buttonIndex >= PotionButtons.Length)
        {
            Debug.LogError("Wrong potion index!");
            return;
        }

        PotionButtons[buttonIndex].UpdateCharge(charge);
    }

    public void SetJoyStickPosition(Vector2 viewportPoint)
    {
        Vector3 pos = uiCamera.ViewportToWorldPoint(viewportPoint);
        jtSpriteCenter.transform.position = pos;
        jtSpriteStick.transform.position = pos;
        startPosition = pos;
    }

    private void resetControlls()
    {
        releaseJoystick();
    }

    /// <summary>
    /// Converts screen pixels to viewport coordinates clamped to [0, 1], then to UI-camera world
    /// space. Touches off screen are pinned to the edge.
    /// </summary>
    private Vector2 translateTouchPositionNGUI(Vector3 touchPos)
    {
        touchPos.x = Mathf.Clamp01(touchPos.x / Screen.width);
        touchPos.y = Mathf.Clamp01(touchPos.y / Screen.height);
        return uiCamera.ViewportToWorldPoint(touchPos);
    }

    private Vector3 translateTouchPositionGame(Vector3 touchPos)
    {
        touchPos.x = Mathf.Clamp01(touchPos.x / Screen.width);
        touchPos.y = Mathf.Clamp01(touchPos.y / Screen.height);
        return gameCamera.ViewportToWorldPoint(touchPos);
    }

    private void latchJoystick(int latchedFingerId, Vector2 fingerPosition)
    {
        // A new finger restarts the gesture at its own position, so the joystick base jumps under
        // the touch instead of staying at its previous spot.
        if (latchedFingerId != fingerId)
        {
            startPosition = fingerPosition;
            jtSpriteStick.transform.position = startPosition;
            UpdateJoystickVisibility(true);
        }

        fingerId = latchedFingerId;
        joystickOffset = fingerPosition - startPosition;

        // Clamps the offset to a circle of radius maxCenterOffset. For example, with radius 1 an
        // offset of (3, 4) becomes (0.6, 0.8).
        if (joystickOffset.sqrMagnitude > maxCenterOffset * maxCenterOffset)
        {
            joystickOffset.Normalize();
            joystickOffset *= maxCenterOffset;
        }

        jtSpriteCenter.transform.position = startPosition + joystickOffset;
    }

    /// <summary>
    /// Acts only if a finger was latched, so calling it on every idle frame leaves the sprites
    /// untouched.
    /// </summary>
    private void releaseJoystick()
    {
        //return to start position
        if (fingerId != NO_FINGER_ID)
        {
            fingerId = NO_FINGER_ID;
            jtSpriteCenter.transform.position = startPosition;
            UpdateJoystickVisibility(false);
            joystickOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// Does nothing outside Joystick mode. In Joystick mode the sprites stay active and fade to 0.2
    /// alpha when idle and not forced visible.
    /// </summary>
    private void UpdateJoystickVisibility(bool visibility)
    {
        if (controllMode == ControllMode.Joystick)
        {
            visibility |= ForceShowJoystick;
            jtSpriteCenter.gameObject.SetActive(true);
            jtSpriteCenter.alpha = visibility ? 1.0f : 0.2f;
            jtSpriteStick.gameObject.SetActive(true);
            jtSpriteStick.alpha = visibility ? 1.0f : 0.2f;
        }
    }

    /// <summary>
    /// Each icon is loaded from the hero's own HUD folder, named by HeroId, with the common HUD
    /// folder as fallback. If neither folder has the texture, the texture is set to null.
    /// </summary>
    private void loadCombatButtonsIcons()
    {
        string heroFolderPath = "Units/Heroes/" + playerController.HeroStats.HeroId + "/HUD/";
        loadTexture(attackButtonIcon, "attack_icon", heroFolderPath, "Units/Heroes/Common/HUD/");
        loadTexture(special1ButtonIcon, "special1_icon", heroFolderPath, "Units/Heroes/Common/HUD/");
        loadTexture(special2ButtonIcon, "special2_icon", heroFolderPath, "Units/Heroes/Common/HUD/");
        loadTexture(special3ButtonIcon, "special3_icon", heroFolderPath, "Units/Heroes/Common/HUD/");
        loadTexture(specialExButtonIcon, "specialEx_icon", heroFolderPath, "Units/Heroes/Common/HUD/");
    }

    private void loadTexture(UITexture target, string resName, string path, string defPath)
    {
        Texture texture = Resources.Load<Texture>(path + resName);
        if (!texture)
        {
            texture = Resources.Load<Texture>(defPath + resName);
        }
        target.mainTexture = texture;
    }

    protected void Start()
    {
        if (!uiCamera)
        {
            uiCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
        }

        if (!gameCamera)
        {
            gameCamera = Camera.main;
        }

        foreach(HudPotionButton potionButton in PotionButtons)
        {
            potionButton.OnClickHahdler = OnPotionButtonClick;
        }

        // Places the idle joystick at 20% of the viewport from the bottom-left corner.
        SetJoyStickPosition(new Vector2(0.2f, 0.2f));
    }

    protected void Update()
    {
        // Clearing the trigger here drops clicks made while no game is running or input is
        // disabled, so they don't fire later.
        if (!GameLoader.Game ||
            !GameLoader.Game.IsGameInProgress ||
            Disable)
        {
            raisedTrigger = RaisedTrigger.nothing;
            return;
        }
        if(Time.timeScale > 0.0f)
        {
            if (controllMode == ControllMode.Joystick)
            {
                updateJoystick();
            }
            else
            {
                updateCommandpad();
            }
        }
    }

    private void updateJoystick()
    {
        if(Disable)
        {
            return;
        }

        if(Time.timeScale == 0.0f)
        {
            return;
        }

        // Each frame starts with no chosen finger; if none is found after checking all touches,
        // the joystick is released.
        checkMoveCollider = true;

        moveFingerId = NO_FINGER_ID;
        moveTouchPos = Vector2.zero;

        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            if (Input.GetMouseButton(0))
            {
                processTouchJT(translateTouchPositionNGUI(Input.mousePosition), MOUSE_TOUCH_ID);
            }
        }
        else
        {
            foreach (UnityEngine.Touch touch in Input.touches)
            {
                processTouchJT(translateTouchPositionNGUI(touch.position), touch.fingerId);
            }
        }

        if (moveFingerId != NO_FINGER_ID)
        {
            latchJoystick(moveFingerId, moveTouchPos);
        }
        else
        {
            releaseJoystick();
        }
    }

    private bool isLatchedFinger(int touchFingerId)
    {
        return (fingerId != NO_FINGER_ID && fingerId == touchFingerId);
    }

    private void processTouchJT(Vector2 touchPos, int touchFingerId)
    {
        // If the latched finger is still down it wins. Otherwise the last touch in the list that
        // lies inside moveAreaColliderJT is taken.
        if (isLatchedFinger(touchFingerId))
        {
            moveFingerId = touchFingerId;
            moveTouchPos = touchPos;
            checkMoveCollider = false;
        }
        else if (checkMoveCollider && moveAreaColliderJT.OverlapPoint(touchPos))
        {
            moveFingerId = touchFingerId;
            moveTouchPos = touchPos;
        }
    }

    private bool isTouchedPhase(TouchPhase phase)
    {
        return (phase == TouchPhase.Began || phase == TouchPhase.Stationary || phase == TouchPhase.Moved);
    }

    private void updateCommandpad()
    {
        if(playerController != null)
        {
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                if (Input.GetMouseButton(0))
                {
                    processTouchCP(Input.mousePosition);
                }
            }
            else
            {
                // Only touches that are down (began, moved or stationary) count, and the first one
                // that sets a target ends the loop.
                foreach (UnityEngine.Touch touch in Input.touches)
                {
                    if (!isTouchedPhase(touch.phase))
                    {
                        continue;
                    }

                    if(processTouchCP(touch.position))
                    {
                        break;
                    }
                }
            }
        }
    }

    private bool TestCPTouchCollider(Vector2 uiTouchPosition)
    {
        // Only active child colliders are tested, so hiding a child object removes its area from
        // the command pad.
        Collider2D[] controlColliders = moveAreaCPContainer.GetComponentsInChildren<Collider2D>(false);
        foreach(Collider2D controlCollder in controlColliders)
        {
            if (controlCollder.OverlapPoint(uiTouchPosition))
            {
                return true;
            }
        }

        return false;
    }

    private bool processTouchCP(Vector3 touchPosition)
    {
        Vector2 uiTouchPosition = translateTouchPositionNGUI(touchPosition);
        if (TestCPTouchCollider(uiTouchPosition))
        {
            // The game ray uses the raw screen position, while the collider test above used
            // UI-camera coordinates.
            Vector2 t = new Vector3(Mathf.Clamp01(touchPosition.x / Screen.width),
                                    Mathf.Clamp01(touchPosition.y / Screen.height));
            Ray ray = gameCamera.ViewportPointToRay(t);
            float rayDistance;
            // The tap point is where the ray meets the horizontal plane y = 0. It is used both to
            // rank enemy hits and as the move destination.
            Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
            groundPlane.Raycast(ray, out rayDistance);
            Vector3 touchPoint = ray.GetPoint(rayDistance);

            var raycastHits = Physics.RaycastAll(ray);
            BaseEnemyController targetEnemy = null;
            float targetEnemyDistSq = 0.0f;
            foreach(var raycastHit in raycastHits)
            {
                BaseEnemyController enemy = raycastHit.collider.GetComponent<BaseEnemyController>();
                if(enemy != null)
                {
                    Vector3 enemyPosition = raycastHit.collider.bounds.center;
                    float enemyDistSq = (enemyPosition - touchPoint).sqrMagnitude;
                    // Of all enemy colliders on the ray, the one whose bounds centre is nearest
                    // the ground point is picked. This favours the enemy standing where the player
                    // tapped over one that is merely in the line of sight.
                    if (targetEnemy == null || targetEnemyDistSq > enemyDistSq)
                    {
                        targetEnemy = enemy;
                        targetEnemyDistSq = enemyDistSq;
                    }
                }
            }

            if (targetEnemy != null)
            {
                playerController.SetAITarget(targetEnemy, Vector3.zero);
                return true;
            }

            NavMeshHit hit;
            // With no enemy hit, the ground point must lie within 0.5 units of NavMesh that is
            // walkable for the hero. It is snapped onto the mesh before becoming the move target.
            bool validDestination = NavMesh.SamplePosition(touchPoint, out hit, 0.5f, playerController.GetWalkableMask());
            if (validDestination)
            {
                touchPoint = hit.position;
                playerController.SetAITarget(null, touchPoint);
                return true;
            }
        }

        return false;
    }

    public void onAttackButtonClick()
    {
        if (Disable)
        {
            return;
        }

        // A full-charge attack click clears any pending special trigger rather than raising one.
        if (attackCharge >= 1.0f)
        {
            raisedTrigger = RaisedTrigger.nothing;
        }
    }

    public void onSpecial1ButtonClick()
    {
        if (Disable)
        {
            return;
        }

        // Clicks while the skill is still charging are ignored.
        if (special1Charge >= 1f)
        {
            raisedTrigger = RaisedTrigger.special1;
        }
    }

    public void onSpecial2ButtonClick()
    {
        if (Disable)
        {
            return;
        }

        if (special2Charge >= 1f)
        {
            raisedTrigger = RaisedTrigger.special2;
        }
    }

    public void onSpecial3ButtonClick()
    {
        if (Disable)
        {
            return;
        }

        if (special3Charge >= 1f)
        {
            raisedTrigger = RaisedTrigger.special3;
        }
    }

    public void onSpecialExButtonClick()
    {
        if (Disable)
        {
            return;
        }

        if (specialExCharge >= 1f)
        {
            raisedTrigger = RaisedTrigger.specialEx;
        }
    }

    private void OnPotionButtonClick(int buttonIndex)
    {
        if (buttonIndex >= PotionButtons.Length)
        {
            Debug.LogError("Wrong potion button index: #" + buttonIndex);
            return;
        }

        // Potion use goes straight to the attached hero instead of through raisedTrigger.
        playerController.OnUsePotion(buttonIndex);
    }
}
