/*
 * Singleton overlay drawn by a UITexture whose image comes from a mask camera rendering into a
 * temporary 1024x1024 render texture, also bound to the material's _Mask slot. Masks register
 * themselves; SwitchMask keeps a duplicate-free list of enabled mask types, and RefreshVisibility
 * sets each registered mask's Visibility from that list, showing the overlay if any matches and
 * hiding it otherwise. Opacity is written as one minus the requested alpha. When
 * UseThrowPushMessage is set, a click samples the mask texture under the touch and, on a non-dark
 * pixel, re-sends OnClick to whatever the UI raycast hits beneath.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Tutorial
{
    [RequireComponent(typeof(UITexture))]
    public class FadeOutScreen : MonoBehaviourExt
    {
		#region InstanceRegion

			private static FadeOutScreen instance;

			private bool IsShown { get { return Texture.enabled; } }

	        public static FadeOutScreen Instance
	        {
	            get
	            {
	                // Early access only logs; the getter still returns null, so IsInitilize is the
	                // way to check without the log.
	                if (instance == null)
	                {
						Debug.Log("FadeOutScreen : Access to instance before initialize");
	                }

	            	return instance;
	            }
				set
				{
					instance = value;
				}
	        }

	        public static bool IsInitilize
	        {
	            get { return instance != null; }
	        }

		#endregion
		//=============================================================================

		readonly List<FadeOutMask> activeMaskObjects = new List<FadeOutMask>();
	
		private UITexture texture;

		/// <summary>
		/// Lazily caches the required UITexture on first use.
		/// </summary>
		private UITexture Texture
		{
			get 
			{
				if (texture == null)
					texture = GetComponent<UITexture>();
				return texture;
			}
		}

		/// <summary>
		/// Alpha applied on Show; 0.8 becomes an _Opacity of 0.2 through SetAlpha.
		/// </summary>
		public float StandartAlpha = 0.8f;
		public bool UseThrowPushMessage;

		public Camera MaskCamera;
		public Camera WorldCamera;
		public Camera uiCamera;

		public RenderTexture RenderText { get; private set; }

		public UILabel TestLabel;

	    private readonly List<Mask> currentMask = new List<Mask>(); 

	    public bool AnimationAlphaInProgress { get; private set; }

		//=============================================================================

		public void Register(FadeOutMask mask)
		{
			activeMaskObjects.Add(mask);
			// A mask registering after its type was switched on becomes visible immediately rather
			// than waiting for the next refresh.
			if (currentMask.Contains(mask.Type))
			{
				mask.Visibility = true;
			}
		}

		public void Unregister(FadeOutMask mask)
		{
			activeMaskObjects.Remove(mask);
		}

		//=============================================================================

		protected void Awake()
		{
			Instance = this;
			// Hiding in Awake turns off an overlay left enabled in the scene, along with its mask
			// camera.
			Hide();
		}

		protected override void OnDestroy()
		{
			// Clears the singleton only if it still points here, so a newer instance is not unset.
			if (Instance == this)
			{
				Instance = null;
			}

			 base.OnDestroy();
		}

		//=============================================================================

		public void Show()
		{
			// Guarded by IsShown, which is just the texture's enabled flag, so repeated Show calls
			// don't take a second render texture.
			if(IsShown)
				return;

			if(TestLabel != null)
			{
				TestLabel.gameObject.SetActive(true);
			}


			Texture.enabled = true;
			// A fresh temporary texture is taken on each Show and released in Hide, so the two
			// must stay paired.
			RenderText = RenderTexture.GetTemporary(1024, 1024, 24);
			MaskCamera.targetTexture = RenderText;
			MaskCamera.enabled = true;
			Texture.mainTexture = RenderText;
			Texture.material.SetTexture("_Mask", RenderText);
			SetAlpha(StandartAlpha);
		}

		public void Hide()
		{
			if(!IsShown)
				return;

			if(TestLabel != null)
			{
				TestLabel.gameObject.SetActive(false);
			}


			Texture.enabled = false;
			MaskCamera.targetTexture = null;
			if(RenderText)
			{
				// Released to the pool and nulled so a later Hide does not release it again.
				RenderTexture.ReleaseTemporary(RenderText);
				RenderText = null;
			}
			MaskCamera.enabled = false;
		}

		public void AnimatedChangeAlpha(float startAlpha, float endAlpha, float time)
		{
			// Only one alpha animation may run; a second request is reported through Error and
			// dropped, not queued.
			if (AnimationAlphaInProgress)
			{
				Error("Animation of alpha was started");
				return;
			}
			Show();
			AnimationAlphaInProgress = true;
			SetAlpha(startAlpha);
			StartCoroutine(AnimationAlpha(startAlpha, endAlpha, time));
		}

		IEnumerator AnimationAlpha(float startAlpha, float endAlpha, float time)
		{
			float t = 0;
			// t advances by deltaTime divided by time; e.g. time 0.5 at 60 fps adds about 0.033
			// per frame, ending after roughly 30 frames.
			float speed = 1 / time;
			while (t < 1)
			{
				var currentAlpha = Mathf.Lerp(startAlpha, endAlpha, t);
				SetAlpha(currentAlpha);
				t += speed * Time.deltaTime;
				yield return 0;
			}
			AnimationAlphaInProgress = false;
		}

		public void SetAlpha(float alpha)
		{
			// Both the draw call's dynamic material and the material are written, each only if
			// present, with _Opacity = 1 - alpha.
			if (Texture.drawCall != null)
			{
				Texture.drawCall.dynamicMaterial.SetFloat("_Opacity", 1 - alpha);
			}
			if (Texture.material != null)
			{
				Texture.material.SetFloat("_Opacity", 1 - alpha);
			}
		}

	    public static void SwitchMask(Mask mask, bool visibility)
	    {
	        // Static entry that goes through Instance, so it needs an initialized FadeOutScreen;
	        // callers can test IsInitilize first.
	        if (visibility)
	        {
	            if (!Instance.currentMask.Contains(mask))
	            {
	                Instance.currentMask.Add(mask);
	            }
	        }
	        else
	        {
				Instance.currentMask.Remove(mask);
	        }
			Instance.RefreshVisibility();
	    }

		/// <summary>
		/// The overlay stays shown when at least one registered mask has an enabled type; with no
		/// registered masks it hides even if types are switched on.
		/// </summary>
		private void RefreshVisibility()
		{
			var visibility = false;
			foreach (var item in activeMaskObjects)
			{
				var v = currentMask.Contains(item.Type);
				item.Visibility = v;
				visibility |= v;
			}

			if(visibility)
			{
				Instance.Show();
			}
			else
			{
				Instance.Hide();	
			}
		}

		public void OnClick()
		{
			if (!UseThrowPushMessage)
				return;
			StartCoroutine(ProccessClick(UICamera.currentTouch.pos));
        }

		IEnumerator ProccessClick(Vector2 touchPosition)
        {
			// Maps the touch into the square texture: both axes scale by texture width over screen
			// width, y shifted first by half the width-height gap. E.g. 1920x1080, k=420, touch
			// (960,540) gives x=512, y=(540+420)*1024/1920=512, the center.
			float k = (Screen.width - Screen.height) / 2f;
			float x = touchPosition.x * RenderText.width / Screen.width;
			float y = (touchPosition.y + k) * RenderText.width / Screen.width;
			// Waiting for end of frame lets the mask camera finish rendering before the pixel is
			// read.
			yield return new WaitForEndOfFrame();

            Texture2D tex = GetRTPixels(RenderText, new Rect(x, y, 1, 1));
            tex.Apply();
            Color testColor = tex.GetPixel(0, 0);
            if (TestLabel != null)
            {
                TestLabel.text = string.Format("x:{1}; y:{2};    testColor :{0}", testColor, x, y);
            }

			RenderTexture.active = null;
			tex = null;
			
			// The click passes through only when all three channels exceed 0.01; a near-black
			// value in any channel blocks it.
			if(testColor.r > 0.01f && testColor.g > 0.01f && testColor.b > 0.01f)
			{
				PushMessage(touchPosition.x, touchPosition.y);
			}
        }

        Texture2D GetRTPixels(RenderTexture rt, Rect rect)
        {
            // Remember currently active render texture
            RenderTexture currentActiveRT = RenderTexture.active;

            // Set the supplied RenderTexture as the active one
            RenderTexture.active = rt;

            // Create a new Texture2D and read the RenderTexture image into it
            Texture2D tex = new Texture2D(1, 1);
            tex.ReadPixels(rect, 0, 0);

            // Restore previously active render texture
            RenderTexture.active = currentActiveRT;
			return tex;
        }

        private void PushMessage(float x, float y)
        {
            // The overlay's own collider is disabled during the raycast so the ray reaches the UI
            // beneath, then restored.
            GetComponent<Collider2D>().enabled = false;
            if (UICamera.Raycast(new Vector2(x, y)))
            {
                // DontRequireReceiver keeps the broadcast quiet when nothing handles OnClick.
                UICamera.mRayHitObject.BroadcastMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }

            GetComponent<Collider2D>().enabled = true;
        }
    }
}
