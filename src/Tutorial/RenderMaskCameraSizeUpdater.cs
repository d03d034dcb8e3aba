/*
 * Keeps the mask camera's orthographic size equal to screen width over height, recomputed in
 * FixedUpdate when the cached size changes; e.g. 1920x1080 gives about 1.78.
 */
using UnityEngine;

namespace Tutorial
{
	public class RenderMaskCameraSizeUpdater : MonoBehaviourExt
	{
		public Camera MaskCamera;

		private int width;
		private int height;

		protected void Awake()
		{
			CheckProperty(MaskCamera, "MaskCamera");

			UpdateCameraSize();
		}

		protected void FixedUpdate()
		{
			if(width != Screen.width || height != Screen.height)
			{
				UpdateCameraSize();
			}

		}

		private void UpdateCameraSize()
		{
			width = Screen.width;
			height = Screen.height;
			MaskCamera.orthographicSize = width / (float) height;
		}
	}
}
