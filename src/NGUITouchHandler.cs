/*
 * Tracks which touches, and which left-mouse press, began over the ScreenCollider object, using
 * NGUI's UICamera raycast. PreUpdate is lazy: whichever of the static accessors or Update comes
 * first runs it once per frame, and LateUpdate clears the flags so the next frame recomputes.
 * Ended touches are marked in Update but dropped only in the next PreUpdate. Touches rebuilds its
 * list of Touch values from Input.touches at most once per frame.
 */
using System.Collections.Generic;

using UnityEngine;

/**
 * Отслеживание touches и mouse, начатых на экранном коллайдере NGUI.
 *
 * Touches и mouse считаются активными, только если нажатие началось на ScreenCollider.
 * Состояния обновляются один раз за кадр при первом обращении или в Update и сбрасываются в LateUpdate.
 */

public class NGUITouchHandler : MonoBehaviourExt
{
    // Ссылка на этот объект
    private static NGUITouchHandler instance;
    /// <summary>
    /// Cleared in LateUpdate; makes PreUpdate run once per frame no matter which caller reaches it
    /// first.
    /// </summary>
    private bool preUpdateDone;
    private bool refreshDone;

    // Screen collider
    public GameObject ScreenCollider;

    // Активные touches
    private readonly List<int> activeTouchesID = new List<int>();
    /// <summary>
    /// Finger ids whose touch ended or was cancelled; emptied at the start of the next PreUpdate.
    /// </summary>
    private readonly List<int> touchesForRemoveID = new List<int>();
    private readonly List<Touch> activeTouches = new List<Touch>();
    /// <summary>
    /// mousePressed follows any left-button hold; mouseIsActive is set only when that hold began
    /// over ScreenCollider, and both clear on release.
    /// </summary>
    private bool mousePressed;
    private bool mouseIsActive;

    // Доступ в синглтон
    public static NGUITouchHandler Instance
    {
        get
        {
            if (instance == null) { Debug.LogError("NGUITouchHandler: access to instance before initialize"); }
            return instance;
        }
    }

    // Touches
    public static List<Touch> Touches
    {
        get
        {
            // PreUpdate must come first so touches that began this frame are already in the id
            // list that RefreshTouches reads.
            if (!Instance.preUpdateDone) { Instance.PreUpdate(); }
            if (!Instance.refreshDone) { Instance.RefreshTouches(); }
            return Instance.activeTouches;
        }
    }
    public static int TouchCount
    {
        get
        {
            if (!Instance.preUpdateDone) { Instance.PreUpdate(); }
            return Instance.activeTouchesID.Count;
        }
    }

    // Mouse
    public static bool MouseIsActive
    {
        get
        {
            if (!Instance.preUpdateDone) { Instance.PreUpdate(); }
            return Instance.mouseIsActive;
        }
    }
    public static float MouseWheel
    {
        get
        {
            if (!Instance.preUpdateDone) { Instance.PreUpdate(); }
            return Input.GetAxis("Mouse ScrollWheel");
        }
    }
    public static Vector3 MousePosition
    {
        get
        {
            if (!Instance.preUpdateDone) { Instance.PreUpdate(); }
            return Input.mousePosition;
        }
    }

    protected void Awake()
    {
        // The last Awake wins; OnDestroy clears the reference only if it still points to this
        // object.
        instance = this;
    }

    // С учетом screencollider обновления touches and mouse
    protected void PreUpdate()
    {
        // Удаление завершенных touches
        foreach(int id in touchesForRemoveID)
        {
			activeTouchesID.Remove(id);
        }
        touchesForRemoveID.Clear();

        // Поиск новых touches
        foreach(Touch touch in Input.touches)
        {
			// Only touches seen in their Began phase can join, so a finger already down elsewhere
			// never becomes active by sliding onto the collider.
			if (touch.phase == TouchPhase.Began)
			{
				Vector2 screenPos = new Vector2(touch.position.x, touch.position.y);
				bool raycastSucceeded = UICamera.Raycast(screenPos);

				// The hovered object must be ScreenCollider itself; a hit on any other object is
				// ignored.
				if ( raycastSucceeded && UICamera.hoveredObject == ScreenCollider)
				{
					activeTouchesID.Add(touch.fingerId);
				}
			}
        }

        // Обновление состояния mouse
        if (mousePressed)
        {
            if (!Input.GetMouseButton(0))
            {
                mouseIsActive = false;
                mousePressed = false;
            }
        }
        else
        {
            // A press that starts off the collider sets mousePressed without mouseIsActive, so it
            // stays inactive until the button is released and pressed again.
            if (Input.GetMouseButton(0))
            {
                mousePressed = true;
                Vector2 screenPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                if (UICamera.Raycast(screenPos) && UICamera.hoveredObject == ScreenCollider)
                {
                    mouseIsActive = true;
                }
            }
        }

        preUpdateDone = true;
    }

    protected void Update()
    {
        if (!preUpdateDone) { PreUpdate(); }

        // Отметка завершенных touches для удаления
        foreach(int tID in activeTouchesID)
        {
            Touch touch;
            if (GetTouch(tID, out touch))
            {
                if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    touchesForRemoveID.Add(tID);
                }
            }
        }
    }

    protected void LateUpdate()
    {
        // With both flags cleared, the next frame's first accessor or Update call recomputes
        // state.
        preUpdateDone = false;

        refreshDone = false;
    }

    protected override void OnDestroy()
    {
        if (instance == this) { instance = null; }
        base.OnDestroy();
    }

    // Обновление list of touches
    private void RefreshTouches()
    {
        // Keeps only ids still present in Input.touches, in the order of activeTouchesID.
        activeTouches.Clear();
        foreach (int tID in Instance.activeTouchesID)
        {
            Touch touch;
            if (Instance.GetTouch(tID, out touch))
            {
                activeTouches.Add(touch);
            }
        }

        refreshDone = true;
    }

    // Touch with fingerID
    bool GetTouch(int fingerID, out Touch touch)
    {
        // When no current touch has that finger id, a default Touch comes back together with
        // false.
        touch = new Touch();
        foreach (Touch tch in Input.touches)
        {
            if (tch.fingerId == fingerID)
            {
                touch = tch;
                return true;
            }
        }
        return false;
    }
}
