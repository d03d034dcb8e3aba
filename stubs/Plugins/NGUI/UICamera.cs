// Stand-in for NGUI: UICamera (the touch that scripts read, a hit test on widgets with colliders, and the delivery of events to objects; no input is polled).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    /// <summary>A mouse button or a finger, as the event scripts see it.</summary>
    public class MouseOrTouch
    {
        /// <summary>Where it is on the screen, in pixels.</summary>
        public Vector2 pos;
        /// <summary>Whether its release still counts as a click; BasedOnDelta drops a click that follows a drag.</summary>
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    /// <summary>The touch of the event being delivered; null between events.</summary>
    public static MouseOrTouch currentTouch;
    /// <summary>Its id: -1 for the left mouse button, 0 and up for fingers.</summary>
    public static int currentTouchID = -1;
    /// <summary>Where the last event happened, in screen pixels.</summary>
    public static Vector2 lastEventPosition;
    /// <summary>The object the last Raycast hit, or null.</summary>
    public static GameObject hoveredObject;
    public static GameObject mRayHitObject;

    static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

    /// <summary>The touch with that id, made on first use.</summary>
    public static MouseOrTouch GetTouch(int id)
    {
        MouseOrTouch touch;
        if (!touches.TryGetValue(id, out touch))
        {
            touch = new MouseOrTouch();
            touches[id] = touch;
        }
        return touch;
    }

    /// <summary>
    /// Finds the top widget (highest depth) under the screen point whose object has an enabled collider, as the camera
    /// for its layer shows it; hoveredObject and mRayHitObject are set to its object, or to null when none is hit.
    /// </summary>
    public static bool Raycast(Vector3 inPos)
    {
        UIWidget hit = null;
        foreach (var widget in FindObjectsOfType<UIWidget>())
        {
            if (!HasEnabledCollider(widget.gameObject)) continue;
            if (hit != null && widget.depth < hit.depth) continue;
            var cam = NGUITools.FindCameraForLayer(widget.gameObject.layer);
            if (cam != null && widget.ContainsScreenPoint(cam, inPos)) hit = widget;
        }
        hoveredObject = mRayHitObject = hit != null ? hit.gameObject : null;
        return hit != null;
    }

    static bool HasEnabledCollider(GameObject go)
    {
        foreach (var c in go.GetComponents<Collider>())
            if (c.enabled) return true;
        foreach (var c in go.GetComponents<Collider2D>())
            if (c.enabled) return true;
        return false;
    }

    /// <summary>Sends the event to the scripts of the object, if it is active; a missing receiver is no error.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// A tap on the object, as a finger or the mouse delivers it: OnPress(true), OnPress(false), then OnClick, with
    /// currentTouch set at the object's screen position. Scripts that want no click (clickNotification None) stop it.
    /// </summary>
    public static void Click(GameObject go)
    {
        var cam = go != null ? NGUITools.FindCameraForLayer(go.layer) : null;
        Vector2 pos = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        var touch = GetTouch(-1);
        touch.pos = pos;
        touch.clickNotification = ClickNotification.Always;
        currentTouchID = -1;
        currentTouch = touch;
        lastEventPosition = pos;
        try
        {
            Notify(go, "OnPress", true);
            Notify(go, "OnPress", false);
            if (touch.clickNotification != ClickNotification.None) Notify(go, "OnClick", null);
        }
        finally
        {
            currentTouch = null;
        }
    }
}
