/*
 * Each frame, projects a world object through the world camera to screen, then the UI camera back,
 * placing this mask there; destroys itself once the object is gone.
 */
using UnityEngine;

namespace Tutorial
{
	public class FadeOutMaskInWorld : FadeOutMask
	{
		public GameObject ObservedObject;

		protected override void Start() 
		{
			base.Start ();

			CheckProperty(ObservedObject, "ObservedObject");

			// Reparenting makes the localPosition set in Update relative to the fade screen.
			transform.parent = FadeOutScreen.Instance.transform;
		}

		protected void Update()
		{
			if (!ObservedObject)
			{
				Destroy(gameObject);
				enabled = false;
				return;
			}

			var position = (Vector2)FadeOutScreen.Instance.WorldCamera.WorldToScreenPoint(ObservedObject.transform.position);
			var convertedPositionWorld = FadeOutScreen.Instance.uiCamera.ScreenToWorldPoint((Vector3)position);
			transform.localPosition = FadeOutScreen.Instance.transform.InverseTransformPoint(convertedPositionWorld);
		}
	}
}
