/*
 * Moves a singleton camera rig by adding x velocity to its Rigidbody so it chases one
 * CameraTarget, which is a fixed point, a Transform or a hero. SetTarget sets IsMove. Each physics
 * step the rig speeds toward a target outside RestScreenSpace, brakes while the target is inside
 * it, and clears IsMove once nearly still. Start sizes the box collider to the view width, and
 * MoveToTarget waits until the motion ends.
 */
using UnityEngine;
using System.Collections;

public class SceneCameraController : MonoBehaviourExt {

    /// <summary>
    /// Each target reports a position that FixedUpdate reads anew every physics step, so Transform
    /// and player targets are followed as they move.
    /// </summary>
    public abstract class CameraTarget
    {
        public abstract Vector3 Position { get; }
    }
    public class WorldPointTarget : CameraTarget
    {
        public readonly Vector3 Point;

        public WorldPointTarget(Vector3 point)
        {
            Point = point;
        }

        public override Vector3 Position
        {
            get { return Point; }
        }
    }

    public class TransformTarget : CameraTarget
    {
        public readonly Transform Transform;
        public TransformTarget(Transform transform)
        {
            Transform = transform;
        }

        public override Vector3 Position
        {
            get { return Transform.position; }
        }
    }

    public class PlayerTarget : CameraTarget
    {
        public readonly BaseHeroController Player;

        public PlayerTarget(BaseHeroController player)
        {
            Player = player;
        }

        public override Vector3 Position
        {
            get { return Player.Position; }
        }

    }
    
    private static SceneCameraController instance;
    /// <summary>
    /// Logs an error but still returns null when read before Awake or after OnDestroy.
    /// </summary>
    public static SceneCameraController Instance
    {
        get
        {
            if (instance == null)
            {
                Debug.LogError("SceneCameraController access to instance before intialize");
            }
            return instance;
        }
    }

    private Vector3 initialPosition;
    private Quaternion initialRotation;
    protected CameraTarget Target;

    public Camera ControlledCamera;
    public CameraShaker Shaker;

    /// <summary>
    /// Base acceleration, replaced in Start by the inspector MaxAcceleration; while following a
    /// player, MaxAcceleration becomes this times the hero's Passive3MoveSpeed, e.g. 4 times 1.5
    /// gives 6.
    /// </summary>
    private float standartAcceleration = 10;
    public float InertiaFactor = 1;
    public float MaxSpeed = 1;
    public float MaxAcceleration = 1;

    /// <summary>
    /// Viewport rect, 0 to 1 on both axes; while the target's viewport point is inside it the rig
    /// brakes instead of chasing.
    /// </summary>
    public Rect RestScreenSpace = new Rect(0, 0, 1, 1);
    public Rect AttentionScreenSpace = new Rect(0, 0, 1, 1);

    public bool IsMove { get; private set; }

    protected void Awake()
    {
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        CheckProperty(ControlledCamera, "ControlledCamera");
        CheckProperty(Shaker, "Shaker");

        instance = this;
    }

	protected  void Start () {
	    InitCameraStoppers();
        standartAcceleration = MaxAcceleration;
	}

    protected void FixedUpdate()
    {

        if (Target is PlayerTarget)
        {
            var acceleration = standartAcceleration * (Target as PlayerTarget).Player.HeroStats.Passive3MoveSpeed;
            if (Mathf.Abs(MaxAcceleration - acceleration) > 0.001)
            {
                MaxAcceleration = acceleration;
            }
        }
        
        if (Target != null)
        {
            var viewpoint = (Vector2)this.ControlledCamera.WorldToViewportPoint(Target.Position);

            var arrive = RestScreenSpace.Contains(viewpoint);
            if (!arrive)
            {
                float distance = viewpoint.x - RestScreenSpace.center.x;
                // Measures from just inside the rect's edge: with center 0.5, width 0.4 and the
                // target at 0.9, distance is 0.4 minus 0.192, giving 0.208; a target at 0.1 gives
                // -0.208.
                distance -= Mathf.Sign(distance) * RestScreenSpace.width * 0.48f;
                var localAcceleration = MaxAcceleration * Time.deltaTime;

                // Steers x velocity toward distance times InertiaFactor, changing it by at most
                // MaxAcceleration per second scaled by the step time.
                var a = Mathf.Clamp(distance * InertiaFactor - GetComponent<Rigidbody>().velocity.x, -localAcceleration, localAcceleration);
                GetComponent<Rigidbody>().velocity += new Vector3(a, 0, 0);

            }
            else
            {
                // Inside the rest rect the x velocity is braked toward zero at 2.5 times the chase
                // rate.
                var localAcceleration = MaxAcceleration*2.5f * Time.deltaTime;

                var v = GetComponent<Rigidbody>().velocity.x;

                var a = Mathf.Clamp(-GetComponent<Rigidbody>().velocity.x, -localAcceleration, localAcceleration);
                GetComponent<Rigidbody>().velocity += new Vector3(a, 0, 0);
            }

            if (GetComponent<Rigidbody>().velocity.magnitude > MaxSpeed)
            {
                GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.normalized * MaxSpeed;

            }
            if (arrive)
            {
                // Below a speed of about 0.14 (squared 0.02) the rig snaps to rest and reports
                // that it has stopped; this happens only inside the rest rect.
                if (GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.02f)
                {
                    GetComponent<Rigidbody>().velocity = Vector3.zero;
                    IsMove = false;
                }
            }
            
        }
        else
        {
            IsMove = false;
        }
    }

    protected override void OnDestroy()
    {
        if (instance == this) instance = null;
        base.OnDestroy();
    }

    private void InitCameraStoppers()
    {
        // Viewport z is the distance from the camera, so for a camera on negative z this measures
        // the view width at the world z = 0 plane.
        var distance = -this.ControlledCamera.transform.position.z;

        var zeroPoint = new Vector3(0,0,distance);
        var rightPoint = new Vector3(1, 0, distance);

        float width = ControlledCamera.ViewportToWorldPoint(rightPoint).x - ControlledCamera.ViewportToWorldPoint(zeroPoint).x;

        var stoppers = GetComponent<Collider>() as BoxCollider;

        stoppers.size = new Vector3(width, 1, 1);
    }

    public void Restart()
    {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
    }

    public void SetTarget(Transform target)
    {
        var cameraTarget = new TransformTarget(target);
        SetTarget(cameraTarget);
    }

    public void SetTarget(Vector3 worldPoint)
    {
        var cameraTarget = new WorldPointTarget(worldPoint);
        SetTarget(cameraTarget);
    }

    public void SetTarget(BaseHeroController player)
    {
        var cameraTarget = new PlayerTarget(player);
        SetTarget(cameraTarget);
    }

    private void SetTarget(CameraTarget target)
    {
        Target = target;
        IsMove = true;
    }
    
    public void ResetTarget()
    {
        // IsMove is left alone here; the next FixedUpdate clears it.
        Target = null;
    }

    public void ForceSetPosition(Vector3 worldPoint)
    {
        transform.position = new Vector3(worldPoint.x, initialPosition.y, initialPosition.z);
    }

    /// <summary>
    /// Coroutine that ends when IsMove clears, or when speed is under about 0.32 both before and
    /// after three end-of-frame waits; the waits give FixedUpdate time to start a rig that begins
    /// at rest.
    /// </summary>
    public IEnumerator MoveToTarget(CameraTarget target)
    {
        SetTarget(target);
        while (IsMove)
        {
            if (GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.1f)
            {
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                if (GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.1f)
                {
                    break;
                }
            }
            
            yield return new WaitForEndOfFrame();
        }
    }

}
