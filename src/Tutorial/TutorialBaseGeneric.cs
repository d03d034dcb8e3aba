/*
 * Generic base for tutorial controllers keyed by a tutorial type, holding the popups, skip button,
 * cameras and target arrow that the tutorial states drive. Subclasses supply Play and
 * MakeTutorialCompleted. The default checks treat every tutorial as needed and not passed unless
 * Disable is set, which flips both. The target arrow is created on first use under
 * MessagePopupAnchor. Each time it is placed, its scale and rotation are reset and then flipped
 * near the right or top edge of the UI camera view.
 */
using Common.States;
using UnityEngine;

namespace Tutorial
{
    public abstract class TutorialBase<TTutorialType> : TutorialBase
    {
        protected GameObject TargetArrow;
        public TutorialMessagePopup InfoPopup;
        public TutorialMessagePopup MessageWindow;
        public Transform MessagePopupAnchor;
        public GameObject TargetArrowPrefab;
        public SkipTutorialButton SkipTutorialButton;
        public bool Disable;
        public Camera worldCamera;
        public Camera uiCamera;
        public GameObject TotemPrefab;
        public Transform TotemPosition;

        public abstract bool Play(TTutorialType type);
        public abstract void MakeTutorialCompleted(TTutorialType type, System.Action callback);
 
        public override bool IsWork
        {
            get
            {
                // States end by switching to EmptyState, so that state counts as idle.
                return base.IsWork && !CheckActiveState(typeof(EmptyState));
            }
        }

        public bool CheckNeedTutorial(TTutorialType type)
        {
            return CheckNeedTutorial(type, null);
        }

        public virtual bool CheckNeedTutorial(TTutorialType type, object parametrs)
        {

            if (Disable)
            {
                return false;
            }

            return true;
        }

        public virtual bool CheckTutorialPassed(TTutorialType type)
        {
            if (Disable)
            {
                return true;
            }

            return false;
        }

        public void ShowInfo(TutorialMessagePopup.TutorialMessageContext context, Transform target = null)
        {
            // The arrow appears only for a non-null target; the popup is shown in either case.
            ShowInfo(target);
            InfoPopup.Show(context);
        }

        public void ShowInfo(Transform target)
        {
            if (target != null)
            {
                ShowTargetArrow(target);
            }
        }

        public void ShowInfo(Vector3 pos)
        {
            ShowTargetArrow(pos);
        }

        public void HideInfo()
        {
            InfoPopup.Close();
            HideTargetArrow();
        }

        public void ShowMessageWindow(TutorialMessagePopup.TutorialMessageContext context)
        {
            MessageWindow.Show(context);
        }

        protected void SetupTargetArrow(Vector3 pos)
        {

            // The arrow is a child of MessagePopupAnchor, so the world point is converted into the
            // anchor's local space.
            TargetArrow.transform.localPosition = MessagePopupAnchor.InverseTransformPoint(pos);
            // Reset on every placement so an earlier flip or ChangeTargetArrowScale does not carry
            // over.
            TargetArrow.transform.localScale = Vector3.one;
            TargetArrow.transform.localRotation = Quaternion.identity;

            Transform targetView = TargetArrow.transform.GetChild(0);

            Vector2 viewPortPosition = uiCamera.WorldToViewportPoint(targetView.position);
            // Uses the first child's position: at viewport x 0.95 the arrow is mirrored, and if y
            // is also above 0.9 it turns 90 degrees; at x 0.5 and y 0.95 it turns -90 instead.
            if (viewPortPosition.x > 0.9f)
            {
                TargetArrow.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            if (viewPortPosition.y > 0.9f)
            {
                TargetArrow.transform.localRotation = Quaternion.Euler(0, 0, (viewPortPosition.x > 0.9f ? 90 : -90));
            }
        }

        protected void ShowTargetArrow(Transform target)
        {
            if (TargetArrow == null)
            {
                CreateTargetArrow();
            }

            TargetArrow.SetActive(true);

            SetupTargetArrow(target.position);
        }

        protected void ShowTargetArrow(Vector3 pos)
        {
            if (TargetArrow == null)
            {
                CreateTargetArrow();
            }

            TargetArrow.SetActive(true);

            // Projects through the world camera to the screen and then into UI world space; the
            // Vector2 drops the screen depth, so the UI point is taken at depth 0.
            Vector2 screenPos = worldCamera.WorldToScreenPoint(pos);
            SetupTargetArrow(uiCamera.ScreenToWorldPoint(screenPos));
        }

        public void ChangeTargetArrowScale(Vector3 scale)
        {
            if (TargetArrow == null)
            {
                CreateTargetArrow();
            }
            // This scale lasts only until the next SetupTargetArrow resets it.
            TargetArrow.transform.localScale = scale;
        }

        protected void HideTargetArrow()
        {
            if (TargetArrow != null)
            {
                TargetArrow.SetActive(false);
            }
        }

        /// <summary>
        /// A failure is only logged; a SetTutorialPassedContext still runs its UserCallback, so
        /// waiters are released either way.
        /// </summary>
        protected void TutorailPassedHandler(Connection.ConnectionHandlerContext answer)
        {
            if (!answer.Success)
            {
                Debug.LogError(string.Format("Tuorial not passed, error : {0}", answer.ErrorCode));
            }

            var passedContext = answer as Connection.SetTutorialPassedContext;
            if (passedContext != null)
            {
                passedContext.UserCallback();
            }
        }

        protected TutorialMessagePopup CreateMessagePopup(TutorialMessagePopup prefab, Transform anchor)
        {
            // The instance is parented to the anchor with its local position, rotation and scale
            // reset.
            var go = Instantiate(prefab);

            go.transform.parent = anchor;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            return go;
        }

        private void CreateTargetArrow()
        {
            TargetArrow = Instantiate(TargetArrowPrefab);
            TargetArrow.transform.parent = MessagePopupAnchor;
        }
    }
}
