/*
 * Drives the world-map camera: tap to press mission buttons, one-finger drag to pan with inertia,
 * two-finger pinch to zoom, and timed animated moves to a map point. Positions are found by
 * casting the camera's forward ray onto the ground plane y = 0, and the camera is kept inside the
 * x/z bounds of CameraCollider. Zoom is a 0..1 value mapped linearly onto the collider's
 * min.y..max.y height, and the user's zoom persists in PlayerPrefs. NGUI's OnPress/OnDrag record
 * touches in a dictionary, and Update turns that state into animation, inertia or pinch zoom, in
 * that priority.
 */
using System.Collections.Generic;
using MainMenu.Maps.Buttons;
using UnityEngine;

public class MapCameraController : MonoBehaviourExt
{
  const string MapCameraZoomKey = "MapCameraZoom";
    public Camera WorldCamera;
    public BoxCollider CameraCollider;

    private Vector3 path;
    private Vector3 startPos;
    private Quaternion startRot;
    /// <summary>
    /// Duration of the current animated move; negative means no animation, zero means jump on the
    /// next Update.
    /// </summary>
    private float animTime = -1f;
    private float targetZoom;
    private float startZoom;
    private float curTime;
    /// <summary>
    /// Active touches by NGUI touch ID to their latest screen position; its count picks between pan
    /// (1) and pinch (2).
    /// </summary>
    private Dictionary<int, Vector2> touches = new Dictionary<int, Vector2>();
    private Vector3 mLastPos;
    /// <summary>
    /// Per-frame ground-space pan offset, kept after release so Update can carry the pan on as
    /// damped inertia.
    /// </summary>
    private Vector3 lastOffset = Vector3.zero;
    private bool firstFrame;

    private bool mDragStarted = false;
    private bool mZoomStarted = false;

    public float ZoomScale = 1f;
    public float DumpenStrength = 5f;

    protected UIRoot mRoot;

    public float UserZoom
    {
	get 
	{
	    // Defaults to 0.5 (half way between the collider's lowest and highest y) when nothing is
	    // stored; the setter saves immediately.
	    return PlayerPrefs.GetFloat(MapCameraZoomKey, 0.5f);
	}
	set
	{
	    PlayerPrefs.SetFloat(MapCameraZoomKey, value);
	    PlayerPrefs.Save();
	}
    }

    /// <summary>
    /// True only while a move with a positive duration is running; a zero-time Show never reports
    /// moving.
    /// </summary>
    public bool IsMove { get { return animTime > 0f; } }

    protected void Start()
    {
	mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	firstFrame = true;
    }

    /// <summary>
    /// Instantly places the camera so it looks at targetPos, keeping its height and clamping x/z to
    /// the collider. Example: camera at (0,10,-10) whose view hits the ground at (0,0,0), target
    /// (5,0,3) gives (5,10,-7) before clamping. Then applies the given zoom, or the saved UserZoom
    /// when zoom is negative, without saving it.
    /// </summary>
    public void Setup(Vector3 targetPos, float zoom = -1f)
    {
	startPos = WorldCamera.transform.position;
	Vector3 targetCameraPos = startPos + (targetPos - GetTargetPosition());

	targetCameraPos.y = startPos.y;
	targetCameraPos.x = Mathf.Clamp(targetCameraPos.x, CameraCollider.bounds.min.x, CameraCollider.bounds.max.x);
	targetCameraPos.z = Mathf.Clamp(targetCameraPos.z, CameraCollider.bounds.min.z, CameraCollider.bounds.max.z);
	WorldCamera.transform.position = targetCameraPos;

	if (zoom >= 0f)
	{
	    SetZoom(zoom, false);
	}
	else
	{
	    SetZoom(UserZoom, false);
	}
    }

    /// <summary>
    /// Ground point the camera is aimed at, where its forward ray meets the plane y = 0; throws if
    /// the ray misses the plane, for example when the camera faces level or upward.
    /// </summary>
    public Vector3 GetTargetPosition()
    {
	Ray ray = new Ray(WorldCamera.transform.position, WorldCamera.transform.forward);
	float t = 0;
	Plane plane = new Plane(Vector3.up, Vector3.zero);
	if (plane.Raycast(ray, out t))
	{
	    return ray.GetPoint(t);
	}
	throw new System.Exception("Map camera position error!!!");
    }

    /// <summary>
    /// Starts an animated move toward targetPos, computed and clamped the same way as Setup; Update
    /// then interpolates position and zoom over time seconds. A negative zoom animates back to
    /// UserZoom.
    /// </summary>
    public void Show(Vector3 targetPos, float time = 0f, float zoom = -1f)
    {
	startPos = WorldCamera.transform.position;
	startRot = WorldCamera.transform.rotation;

	Vector3 targetMapPosition = startPos + (targetPos - GetTargetPosition());
	targetMapPosition.y = startPos.y;
	targetMapPosition.x = Mathf.Clamp(targetMapPosition.x, CameraCollider.bounds.min.x, CameraCollider.bounds.max.x);
	targetMapPosition.z = Mathf.Clamp(targetMapPosition.z, CameraCollider.bounds.min.z, CameraCollider.bounds.max.z);
	// Only the offset is stored; Update scales it by progress k and adds it to startPos.
	path = targetMapPosition - startPos;

	animTime = time;
	curTime = 0f;
	targetZoom = zoom;
	startZoom = GetZoom();
    }

    protected void Update()
    {
	// The first Update after Start returns without doing anything.
	if (firstFrame)
	{
	    firstFrame = false;
	    return;
	}

	if (animTime >= 0f)
	{
	  curTime += Time.deltaTime;
	  // Progress 0..1 over animTime; a zero duration gives k = 1, so the move completes in this
	  // single frame.
	  float k = animTime > 0f ? Mathf.InverseLerp(0, animTime, curTime) : 1f;
	  WorldCamera.transform.position = startPos + path * k;
	  // Rotation is restored each frame because SetZoom re-aims with LookAt; the following SetZoom
	  // then sets the final look direction.
	  WorldCamera.transform.rotation = startRot;

	  float newZoom;
	  if (targetZoom >= 0f)
	  {
	      newZoom = Mathf.Lerp(startZoom, targetZoom, k);
	  }
	  else
	  {
	      newZoom = Mathf.Lerp(startZoom, UserZoom, k);
	  }

	  // Passing false keeps the animated zoom out of the saved UserZoom.
	  SetZoom(newZoom,false);

	  if (k >= 1f)
	  {
	      animTime = -1f;
	  }
	}
	else if (touches.Count == 0 && lastOffset != Vector3.zero)
	{
	  // NGUI shrinks the offset toward zero each frame by DumpenStrength; movement stops once its
	  // length falls to 0.01 or less.
	  NGUIMath.SpringDampen(ref lastOffset, DumpenStrength, Time.deltaTime);
	  if (lastOffset.magnitude > 0.01f)
	  {
	    Move(lastOffset);
	  }
	  else
	  {
	    lastOffset = Vector3.zero;
	  }
	}
	else if (touches.Count == 2)
	{
	    // Positions from the previous frame are copied before the dictionary is refreshed from
	    // NGUI's current touches.
	    List<Vector2> lastPositions = new List<Vector2>(touches.Values);
	    foreach (int touchId in new List<int>(touches.Keys))
	    {
	      touches[touchId] = UICamera.GetTouch(touchId).pos;
	    }

	    if (mZoomStarted)
	    {
	      List<Vector2> curPositions = new List<Vector2>(touches.Values);
	      // Old finger distance minus new one: spreading fingers gives a negative delta, lowering
	      // zoom and so moving the camera down toward the minimum height.
	      float delta = (lastPositions[1] - lastPositions[0]).magnitude - (curPositions[1] - curPositions[0]).magnitude;
	      // Converts screen pixels to NGUI virtual pixels so pinch speed does not depend on screen
	      // resolution.
	      delta *= mRoot.pixelSizeAdjustment;
	      OnScroll(delta * ZoomScale);
	      // Cleared so a new pinch step is taken only after the next two-finger OnDrag sets the
	      // flag again.
	      mZoomStarted = false;
	    }
	}
    }

    /// <summary>
    /// Casts through the tap position and hands the click to the first hit, in the array's order,
    /// that carries a MissionButtonClickHandler; other hits are ignored.
    /// </summary>
    public void OnClick()
    {
	Ray ray = WorldCamera.ScreenPointToRay(UICamera.lastEventPosition);
	RaycastHit[] hits = Physics.RaycastAll(ray);
        foreach (RaycastHit hit in hits)
        {
            MissionButtonClickHandler btnHandler = hit.collider.gameObject.GetComponent<MissionButtonClickHandler>();
            if (btnHandler != null)
            {
                btnHandler.OnClick();
                return;
            }
        }
        return;
    }

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            touches[UICamera.currentTouchID] = UICamera.currentTouch.pos;
        }
        else
        {
            touches.Remove(UICamera.currentTouchID);
        }
        // Inertia survives only when a drag was in progress and this was the last finger lifted;
        // any new press or a release with fingers left cancels it.
        if (!mDragStarted || touches.Count != 0)
        {
            lastOffset = Vector3.zero;
        }
        mDragStarted = false;
        mZoomStarted = false;
    }

    /// <summary>
    /// Pans by subtracting the offset, so the map follows the finger; height is left unchanged and
    /// x/z are clamped to the collider bounds.
    /// </summary>
    private void Move(Vector3 offset)
    {
        offset = WorldCamera.transform.position - offset;
        offset.x = Mathf.Clamp(offset.x, CameraCollider.bounds.min.x, CameraCollider.bounds.max.x);
        offset.z = Mathf.Clamp(offset.z, CameraCollider.bounds.min.z, CameraCollider.bounds.max.z);
        WorldCamera.transform.position = offset;
    }

    private void OnDrag(Vector2 delta)
    {
        if (touches.Count == 1)
        {
            touches[UICamera.currentTouchID] = UICamera.currentTouch.pos;
            // Lets NGUI drop the click if the finger moved too far, so a pan does not also trigger
            // OnClick.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            Ray ray = WorldCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float t = 0;
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            if (plane.Raycast(ray, out t))
            {
                Vector3 curPos = ray.GetPoint(t);
                // The first drag event only records the ground point under the finger; movement
                // starts with the second.
                if (!mDragStarted)
                {
                    mDragStarted = true;
                    mLastPos = curPos;
                }
                else
                {
                    // Averages the new ground movement with the previous offset to smooth jitter;
                    // e.g. previous (0,0,0) and a 2-unit move in x gives (1,0,0).
                    lastOffset = (curPos - mLastPos + lastOffset) * 0.5f;
                    // The stored point advances only by the applied offset, so the other half of
                    // the movement carries into later frames.
                    mLastPos = curPos - lastOffset;
                    Move(lastOffset);
                }
            }
        } 
        else if (touches.Count == 2)
        {
            // Only flags the pinch; Update measures the distance change and applies the zoom.
            mZoomStarted = true;
        }
    }

    /// <summary>
    /// Clamps zoom to 0..1 and sets camera height linearly between the collider's min.y and max.y
    /// (e.g. 5..25 with zoom 0.5 gives 15). The ground point is read before the height change and
    /// LookAt keeps the camera aimed at it. Saves to UserZoom only when user is true.
    /// </summary>
    private void SetZoom(float zoom, bool user = true)
    {
        zoom = Mathf.Clamp01(zoom);

        Vector3 targetPos = GetTargetPosition();
        Vector3 cameraPos = WorldCamera.transform.position;
        cameraPos.y = Mathf.Lerp(CameraCollider.bounds.min.y, CameraCollider.bounds.max.y, zoom);
        WorldCamera.transform.position = cameraPos;
        WorldCamera.transform.LookAt(targetPos);

	if (user)
	{
	    UserZoom = zoom;
	}
    }

    private float GetZoom()
    {
	// Inverse of SetZoom's mapping; height 20 within bounds 5..25 reads as 0.75.
	return Mathf.InverseLerp(CameraCollider.bounds.min.y, CameraCollider.bounds.max.y, WorldCamera.transform.position.y);
    }

    private void OnScroll(float delta)
    {
      // Pinch zoom counts as user input, so the result is clamped and saved to PlayerPrefs.
      SetZoom(GetZoom() + delta, true);
    }
}
