/*
 * Places an NGUI speech bubble over a world point. ShowMessage sets the text and places the bubble
 * once; with followAnchor, Update re-places it every frame from the anchor plus the offset, and
 * Hide drops the anchor. Placement maps world to viewport through the main camera, then into the
 * UI camera's world space and the parent's local space. It then puts the text left or right of the
 * anchor, kept inside the screen width.
 */
using UnityEngine;

public class CutsceneBubble : MonoBehaviour 
{
	public UILabel BubbleText;
	public UISprite BubbleBack;

	public int AnchorPadding = 31;
	public float SidePadding = 13;

	Transform TargetAnchor = null;
	Vector3 TargetOffset = Vector3.zero;
	
	public void ShowMessage(string message, Transform target, Vector3 targetOffset, bool followAnchor)
	{
		gameObject.SetActive(true);
		
		BubbleText.text = message;
		
		UpdateBubblePosition(GetScreenPosition(target.position + targetOffset));
		
		TargetAnchor = followAnchor ? target : null;
		TargetOffset = targetOffset;
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
		TargetAnchor = null;
	}

	private float ScreenWidth
	{
		get
		{
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			// Converts screen pixels into UI units; for example, activeHeight 720 on a
			// 1440-pixel-high screen gives 0.5, so a width of 2560 becomes 1280.
			float pixelSize = (float) root.activeHeight / NGUITools.screenSize.y;
			return Mathf.Ceil(NGUITools.screenSize.x * pixelSize);
		}
	}

	private Vector2 GetScreenPosition(Vector3 worldPosition)
	{
		// The cast drops the viewport depth, so ViewportToWorldPoint receives z = 0.
		Vector2 viewportPos = (Vector2) Camera.main.WorldToViewportPoint(worldPosition);
		
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		Vector3 uiWorldPos = cam.ViewportToWorldPoint(viewportPos);
		return transform.parent.InverseTransformPoint(uiWorldPos);
	}

	private void UpdateBubblePosition(Vector2 targetPosition)
	{	
		Bounds autoSizedElementBounds = BubbleText.CalculateBounds();

		// Bounds are checked against ±borderRight, which treats x = 0 as the screen centre.
		float borderRight = ScreenWidth / 2 - SidePadding;
		float targetCenter = targetPosition.x;
		float textHalfWidth = autoSizedElementBounds.size.x / 2f + SidePadding;
		
		// Candidate text centres left and right of the anchor; with x = 100, AnchorPadding 31 and
		// text 200 wide (half 113 with padding), they are 18 and 182.
		float targetLeftAligned = targetPosition.x + AnchorPadding - textHalfWidth;
		float targetRightAligned = targetPosition.x - AnchorPadding + textHalfWidth;
		
		
		float leftRectLeftBound = targetLeftAligned - textHalfWidth;
		float leftRectRightBound = targetLeftAligned + textHalfWidth;
		float rightRectLeftBound = targetRightAligned - textHalfWidth;
		float rightRectRightBound = targetRightAligned + textHalfWidth;

		bool rightAligned;
		
		// On the right half, the right-side box is chosen if it fits or if the left box would
		// overflow, then clamped; otherwise the left box is used. The left half mirrors this. For
		// example, with borderRight 627, x = 500 and half 113, the right box ends at 695, so the
		// left box, centred at 418, is used.
		if (targetCenter > 0f)
		{
			if (rightRectRightBound < borderRight || leftRectLeftBound < -borderRight)
			{
				rightAligned = true;
				rightRectRightBound = Mathf.Min(rightRectRightBound, borderRight);
				targetRightAligned = rightRectRightBound - textHalfWidth;
			}
			else
			{
				rightAligned = false;
				leftRectRightBound = Mathf.Min(leftRectRightBound, borderRight);
				targetLeftAligned = leftRectRightBound - textHalfWidth;
			}
		}
		else
		{
			if (leftRectLeftBound > -borderRight || rightRectRightBound > borderRight)
			{
				rightAligned = false;
				leftRectLeftBound = Mathf.Max(leftRectLeftBound, -borderRight);
				targetLeftAligned = leftRectLeftBound + textHalfWidth;
			}
			else
			{
				rightAligned = true;
				rightRectLeftBound = Mathf.Max(rightRectLeftBound, -borderRight);
				targetRightAligned = rightRectLeftBound + textHalfWidth;
			}
		}

		// A true rightAligned leaves the sprite as drawn; false mirrors it horizontally.
		BubbleBack.flip = (rightAligned ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally);
		// Only x is adjusted; y is taken as given.
		BubbleText.transform.localPosition = new Vector3 (rightAligned ? targetRightAligned : targetLeftAligned, targetPosition.y, 0);
	}

	void Update()
	{
        if (TargetAnchor)
		{
			UpdateBubblePosition(GetScreenPosition(TargetAnchor.position + TargetOffset));
		}
	}
}
