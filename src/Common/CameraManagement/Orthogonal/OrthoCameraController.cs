/*
 * Drives an orthographic camera inside a world rectangle. Every position change goes through a
 * clamp that shrinks XYBounds by half the visible area at a given zoom, so the view stays within
 * the bounds. Zoom is handled both as orthographicSize and as a 0–1 scale between MinZoom and
 * MaxZoom. MoveTo and StartFollowObject only store a target and set a flag. Unless
 * WithoutStateMachine is set, Start launches a state machine that reads those flags each
 * LateUpdate and calls back into Translate, Zoom, SetPosition and SetScale to animate the camera.
 */
using Common;
using Common.States;
using Common.CameraManagement.Orthogonal.States;
using UnityEngine;

namespace Common.CameraManagement.Orthogonal
{
    public class OrthoCameraController : StateMachineUser
    {
        public float MaxMoveSpeed = 5;
        public float MaxMoveFollowSpeed = 50;
        public float KeyboardScrollSpeed = 5;
        public float TouchScrollSpeed = 0.01f;

        public float TimeForForceMoveS = 1f;
        public float TimeForFollowMoveS = 0.2f;
        public float FollowScaleCoefficient = 0.9f;
        /// <summary>
        /// Normalised screen rectangle, 0–1 on both axes, compared with GetPositionOnScreen while
        /// following; when the target is outside it, the camera moves at MaxMoveFollowSpeed.
        /// </summary>
        public Rect AllowableFollowObjectPositionOnScreen = new Rect(0.1f, 0.1f, 0.8f, 0.9f);

        public bool AutoMoving = true;
        public bool StateMachineIsWork { get; private set; }
        public bool IsForceMove { get; private set; }
        public bool IsFollow { get; private set; }

        public UnityEngine.Vector3 StartPosition { get; private set; }
        public UnityEngine.Vector3 Position { get { return transform.position; } }
        /// <summary>
        /// Gives 0 at MinZoom and 1 at MaxZoom, so a larger scale means a wider view; e.g. MinZoom
        /// 2, MaxZoom 10 and orthographicSize 6 give 0.5.
        /// </summary>
        public float Scale { get { return Mathf.InverseLerp(MinZoom, MaxZoom, Camera.orthographicSize); } }

        private Animation camearAnimation;
        public DestinationCoord DestinationCoord { get; private set; }
        public FollowObject FollowObject { get; private set; }
        public Camera Camera;
        public Rect XYBounds;
        public float MinZoom;
        public float MaxZoom;
        /// <summary>
        /// Follow speed used while the target is inside the allowable screen rect; a value of zero
        /// leaves the camera still there.
        /// </summary>
        public float MaxMoveFollowSpeedInAllowableBounds;

        public bool WithoutStateMachine;
        public AnimationClip CameraShakeClip;

        protected override string Name { get { return "OrthoCamera Conntroller"; } }


        protected void Awake()
        {
            if(Camera == null)
            {
                Error("OrthoCameraController: Camera not specified");
                return;
            }
            
            if(Camera.orthographic == false)
            {
                Error("OrthoCameraController: supported only orthographic camera");
            }

            StartPosition = transform.position;
            // Shake plays clips through this component, looking them up by the clip's name.
            camearAnimation = Camera.gameObject.AddComponent<Animation>();
            
            if(CameraShakeClip != null)
            {
                camearAnimation.AddClip(CameraShakeClip, CameraShakeClip.name);
            }
        }


        protected void Start()
        {
            // With WithoutStateMachine set, no state ever runs, so MoveTo and StartFollowObject
            // only set flags, and the camera moves only through direct calls such as Translate or
            // SetPosition.
            if(WithoutStateMachine == false)
            {
                ApplyState(GetStartState());
            }
        }

        /// <summary>
        /// Override in heir if need.
        /// </summary>
        protected virtual IState GetStartState()
        {
            return new CameraStartState(this);
        }

        private void ApplyState(IState state)
        {
            StateMachineIsWork = true;
            EnableStateMachine(state);
        }


        protected void LateUpdate()
        {
            // в жизненном цикле Unity - сначала updateы  потом lateupdateы.
            // если updateы заполнили буфер команд, значит мы можем вызвать окончательные установки
            // в LateUpdate
            // поэтому и лзовем UpdateStateMachine именно там
            UpdateStateMachine();
        }


        #region Camera math
        public void Translate(Vector3 offset)
        {
            Vector3 oldPosition = transform.position;
            // Clamping at the current scale keeps the whole view inside XYBounds; z is restored
            // from the old position so only x and y change.
            Vector3 desiredPosition = GetClampPosition(oldPosition + offset, Scale);
            transform.position = new UnityEngine.Vector3(desiredPosition.x, desiredPosition.y, oldPosition.z);
        }

        public void Zoom(float offest)
        {
            // Zooming in is anchored at the bottom-centre of the screen. The world point under it
            // is taken before and after the size change, and the difference is translated back so
            // that point stays put as far as the bounds allow. Zooming out only re-clamps, because
            // a wider view shrinks the allowed range for the centre.
            Vector3 center = ScreenToWorld(new Vector2(Screen.width / 2f, 0));
            Camera.orthographicSize = Mathf.Clamp(Camera.orthographicSize + offest, MinZoom, MaxZoom);

            if(offest < 0)
            {
                Vector3 newCenter = ScreenToWorld(new Vector2(Screen.width / 2f, 0));
                Vector3 scaleOffset = center - newCenter;
                Translate(scaleOffset);
            }
            else
            {
                Translate(Vector3.zero);
            }
        }

        public void SetScale(float scaleValue01)
        {
            scaleValue01 = Mathf.Clamp01(scaleValue01);
            // Routing the size difference through Zoom applies its anchoring and clamping; e.g.
            // MinZoom 2, MaxZoom 10 and scale 0.25 give size 4, so with a current size of 6 it
            // calls Zoom(-2).
            Zoom(Mathf.Lerp(MinZoom, MaxZoom, scaleValue01) - Camera.orthographicSize);
        }

        public void SetPosition(Vector3 worldPoint)
        {
            Vector3 offset = worldPoint - Position;
            Translate(offset);
        }

        public void SetPositionToObject(Transform objectTransform)
        {
            Vector3 desiredPosition = GetMaxNearPoint(objectTransform.position, Scale);
            SetPosition(desiredPosition);
        }

        public void MoveTo(Vector3 worldPoint)
        {
            MoveTo(worldPoint, Scale);
        }

        public void MoveTo(float scaleValue01)
        {
            MoveTo(Position, scaleValue01);
        }

        public void MoveTo(Vector3 worldPoint, float scaleValue01)
        {
            // The wait state sees IsForceMove and switches to the move-to-point state, which reads
            // DestinationCoord every frame until the move ends or StopForceMove is called.
            DestinationCoord = new DestinationCoord(worldPoint, scaleValue01); // for update while move
            IsForceMove = true;
        }

        public void MoveOnOffset(Vector3 offsetVector)
        {
            MoveTo(transform.position + offsetVector, Scale);
        }

        public void StopForceMove()
        {
            IsForceMove = false;
            DestinationCoord = null;
        }

        public void StartFollowObject(MonoBehaviourExt copmponent)
        {
            StartFollowObject(copmponent, Scale);
        }

        public void StartFollowObject(MonoBehaviourExt copmponent, float scale01)
        {
            // The wait state picks this up and checks it before a pending forced move.
            FollowObject = new FollowObject(copmponent, scale01);
            IsFollow = true;
        }

        public void StopFollowObject()
        {
            IsFollow = false;
            FollowObject = FollowObject.Empty;
        }

        public Vector3 ScreenToWorld(Vector2 screenPosition)
        {
            // For an orthographic camera the x and y of the result do not depend on the depth of
            // 10; z is replaced with the camera's own so the result can be fed back into
            // Translate.
            Vector3 rez = new Vector3(screenPosition.x, screenPosition.y, 10);
            rez = Camera.ScreenToWorldPoint(rez);
            rez.z = transform.position.z;
            return rez;
        }

        public UnityEngine.Vector3 GetMaxNearPoint(Vector3 worldPoint, float scale)
        {
            scale = Mathf.Clamp01(scale);
            Vector3 rez = GetClampPosition(worldPoint, scale);
            return rez;
        }

        private Vector3 GetClampPosition(UnityEngine.Vector3 rawPosition, float scale01)
        {
            Rect desiredConstraint = GetMovementConstraint(scale01);
            float desiredX = Mathf.Clamp(rawPosition.x, desiredConstraint.xMin, desiredConstraint.xMax);
            float desiredY = Mathf.Clamp(rawPosition.y, desiredConstraint.yMin, desiredConstraint.yMax);
            return new UnityEngine.Vector3(desiredX, desiredY, rawPosition.z);
        }

        private Rect GetMovementConstraint(float scale01)
        {
            // Reduces XYBounds by half the view extent at the given scale, so any camera centre
            // inside the result keeps the view in bounds; e.g. bounds (0,0,40,20), aspect 2 and
            // size 5 give half-extents (10,5) and a centre range of x 10–30, y 5–15.
            float orthoSize = (MaxZoom - MinZoom) * scale01 + MinZoom;
            UnityEngine.Vector2 halfOfVisibleSize = new UnityEngine.Vector2(Camera.aspect * orthoSize, orthoSize);
            Rect r = new UnityEngine.Rect(
                XYBounds.x + halfOfVisibleSize.x,
                XYBounds.y + halfOfVisibleSize.y,
                XYBounds.width - halfOfVisibleSize.x * 2,
                XYBounds.height - halfOfVisibleSize.y * 2);

            return r;
        }

        public Rect GetVisibleArea()
        {
            Rect rez = new Rect(
                Position.x - Camera.orthographicSize * Camera.aspect,
                Position.y - Camera.orthographicSize,
                2 * Camera.orthographicSize * Camera.aspect,
                2 * Camera.orthographicSize);

            return rez;
        }

        public Vector2 GetPositionOnScreen(Vector3 point)
        {
            Vector3 viewportPoint = Camera.WorldToScreenPoint(point);
            // Dividing pixel coordinates by the screen size gives 0–1 values in the same units as
            // AllowableFollowObjectPositionOnScreen.
            Vector2 rez = new Vector2(viewportPoint.x / Screen.width, viewportPoint.y / Screen.height);
            return rez;
        }

        public void Shake()
        {
            if (CameraShakeClip != null)
            {
                camearAnimation.Play(CameraShakeClip.name);
            }
            else
            {
                Error("OrthoCameraController: CameraShakeClip not specified");
            }
        }
        #endregion
    }
}
