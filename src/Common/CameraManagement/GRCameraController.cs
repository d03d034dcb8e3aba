/*
 * Scene component that drives an OrthoCameraController on the same object through a state machine,
 * ticked once per Update. The camera states read its tuning fields and call its move, zoom and
 * coordinate helpers. GoTo and Disable let other code steer it by setting values that the wait and
 * drag states poll. Awake fetches the controller and registers the instance, then Start sets the
 * pan bounds before starting the machine with the start state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Common.CameraManagement.Orthogonal;
using Common.States;
using CameraManagement.GoldenRushCamera.States;

using Miscellaneous.Scripts.Input;

namespace Common.CameraManagement
{
    /// <summary>
    /// Обертка вокруг рельного контроллера камеры для GR
    /// </summary>
    [RequireComponent(typeof(OrthoCameraController))]
    public class GRCameraController : StateMachineUser
    {
        /// <summary>
        /// Instance logs an error when read before Awake or after this object is destroyed, but
        /// still returns null.
        /// </summary>
        private static GRCameraController instance;
        public static GRCameraController Instance
        {
            get
            {
                if (instance == null)
                    Debug.LogError("GRCameraController: access to instance before initialize");
                return instance;
            }
        }

        /// <summary>
        /// Левая граница
        /// </summary>
        public BoxCollider LeftBounds;
        /// <summary>
        /// Правая граница
        /// </summary>
        public BoxCollider RightBounds;
        /// <summary>
        /// Верхняя граница
        /// </summary>
        public BoxCollider TopBounds;
        /// <summary>
        /// Нижняя граница
        /// </summary>
        public BoxCollider BottomBounds;

        /// <summary>
        /// Трансформ карты месторождений
        /// </summary>
        public Transform MapPlane;

        /// <summary>
        /// Пороговое значение мощности инерции добавляемое к движению камеры по инерции
        /// </summary>
        public float SwipeAccelerationTreshold = 0.001f;
        /// <summary>
        /// Время проигрывания инерции
        /// </summary>
        public float AttenuationSwipeMoveTimeS = 1f;
        /// <summary>
        /// Максимальная скорость
        /// </summary>
        public float MaxMoveSwipeSpeedS = 3f;
        /// <summary>
        /// Скорость автоматического приближения камеры
        /// </summary>
        public float SpeedAutomaticZoom = 1f;
        /// <summary>
        /// Скорость автоматического перемещения камеры (в экранных координатах)
        /// </summary>
        public float SpeedAutomaticTranslateInScreenCoord01 = 1f;

        public OrthoCameraController Controller { get; private set; }

        /// <summary>
        /// Объект дял камеры
        /// </summary>
        public GoToCameraObject GoToObject { get; private set; }

        /// <summary>
        /// Отключает камеру (стоп в текущем положении)
        /// </summary>
        public bool Disable { get; set; }

        protected void Awake()
        {
            Controller = GetComponent<OrthoCameraController>();
            instance = this;
        }

        protected void Start()
        {
            // Bounds are set before the machine starts, because the start state leads straight
            // into a camera move.
            InitBounds();
            EnableStateMachine(new GRCameraStartState(this));
        }

        protected void Update()
        {
            UpdateStateMachine();
        }

        protected override void OnDestroy()
        {
            // The static reference is cleared only if it still points here, so a newer instance is
            // not lost.
            if (instance == this)
                instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Устаналивает закрепленный масштаб камеры
        /// </summary>
        public void SetScale(float scale01)
        {
            Controller.SetScale(scale01);
        }

        private void InitBounds()
        {
            // The rectangle spans from the left and bottom colliders' positions to the right and
            // top ones. For example, left x -10 and right x 30 give a width of 40.
            Controller.XYBounds = new Rect(LeftBounds.transform.position.x, BottomBounds.transform.position.y,
                RightBounds.transform.position.x - LeftBounds.transform.position.x,
                TopBounds.transform.position.y - BottomBounds.transform.position.y);
        }

        public void Translate(Vector3 translate)
        {
            Controller.Translate(translate);
        }

        public Vector3 ScreenToWorld(Vector2 screenPoint)
        {
            // The depth passed is the camera's z minus the map's z, the same value GoTo stores as
            // its target z.
            return Controller.Camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, this.transform.position.z - MapPlane.position.z));
        }
        public Vector3 ViewportToWorld(Vector2 viewportPoint)
        {
            return Controller.Camera.ViewportToWorldPoint(new Vector3(viewportPoint.x, viewportPoint.y, this.transform.position.z - MapPlane.position.z));
        }

        protected override string Name { get { return "GRCameraController"; } }

        public float Scale
        {
            get
            {
                return Controller.Scale;
            }
        }

        public bool InGoToState { get { return GoToObject != null; } }

        public IEnumerator ScaleTo(float toZoom01)
        {
            var t = 0f;
            // Each frame lerps from the live scale toward the target by a growing t, so the steps
            // shrink near the end. t grows by the scale gap over SpeedAutomaticZoom per second, so
            // going from 0.2 to 0.7 at speed 1 runs about two seconds.
            float distanceBetweenScale = Mathf.Abs(Scale - toZoom01);
            // Equal scales need no zoom and end at once; a SpeedAutomaticZoom of
            // 0 gives infinity.
            if (distanceBetweenScale == 0f)
                yield break;
            var increment = distanceBetweenScale / SpeedAutomaticZoom;
            while (t < 0.999)
            {
                SetScale(Mathf.Lerp(Scale, toZoom01, t));
                t += increment * Time.deltaTime;
                yield return 0;
            }
            
        }

        public IEnumerator MoveTo(float toScale, Vector3 toWorldPosition)
        {
            // Duration is the longer of the zoom time and the time to bring the target's viewport
            // point to the centre. For example, zooming from 0.2 to 1 at speed 1 takes 0.8 s and a
            // target at viewport x 0.9 takes 0.4 s, so the whole move runs 0.8 s.
            float timeZoom = Mathf.Abs(Scale - toScale) / SpeedAutomaticZoom;
            Vector3 maxNearPointForScale = Controller.GetMaxNearPoint(toWorldPosition, toScale);
            Vector3 screenToPoint = Controller.Camera.WorldToViewportPoint(maxNearPointForScale);
            float timeTranslate = Vector3.Distance(new Vector3(0.5f, 0.5f, 0), new Vector3(screenToPoint.x, screenToPoint.y, 0)) / SpeedAutomaticTranslateInScreenCoord01;
            Vector3 startPosition = Controller.Position;
            float startScale = Scale;
            float elapsedTime = 0f;
            float movementTime = Mathf.Max(timeZoom, timeTranslate);
            while (elapsedTime <= movementTime)
            {
                // The goal is fetched again each frame, so the position follows whatever
                // GetMaxNearPoint returns as the move proceeds.
                maxNearPointForScale = Controller.GetMaxNearPoint(toWorldPosition, toScale);
                elapsedTime += Time.deltaTime;
                // Position and scale share one progress fraction, clamped to 1, so both arrive
                // together on the last frame.
                float relativeElapsedTime = Mathf.Clamp01(Mathf.InverseLerp(0, movementTime, elapsedTime));
                Vector3 curPosition = Vector3.Lerp(startPosition, maxNearPointForScale, relativeElapsedTime);
                Controller.SetPosition(curPosition);

                float curScale = Mathf.Lerp(startScale, toScale, relativeElapsedTime);
                Controller.SetScale(curScale);
                yield return 0;
            }
        }

        public void GoTo(Vector3 worldPoint)
        {
            // Keeps the current scale as the target zoom.
            GoTo(worldPoint, Scale);
        }
        public void GoTo(Vector3 worldPoint, float zoom01)
        {
            // Only records the request. The wait or drag state notices it on a later frame and
            // runs the go-to state, which clears it when done.
            GoToObject = new GoToCameraObject(new Vector3(worldPoint.x, worldPoint.y, this.transform.position.z - MapPlane.position.z), zoom01);
        }

        public void ResetGoToObject()
        {
            GoToObject = null;
        }
    }
}
