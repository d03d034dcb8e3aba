/*
 * Draws a flickering lightning arc between two points with a LineRenderer. One signed timer
 * switches it between an animate phase and a pause phase. Play activates the object, starts the
 * animate phase and plays any assigned particle systems; Stop only deactivates the object. While
 * the timer is positive, every frame rebuilds the arc as jittered steps from StartPoint towards
 * EndPoint. While it is negative, the line is cut to one vertex and the timer counts back up
 * towards zero.
 */
using UnityEngine;

public class ArcLightning : MonoBehaviourExt
{
    public GameObject StartPoint;
    public GameObject EndPoint;

    public ParticleSystem Point1Particles;
    public ParticleSystem Point2Particles;


    public LineRenderer LineRend;

    public float ArcLength = 1.0f;//Lenght of each piece of the arc
    /// <summary>
    /// Sets the shortest step as a fraction of ArcLength. At 1.0 every step is exactly ArcLength
    /// long.
    /// </summary>
    public float ArcVariation = 1.0f;
    public float Inaccuracy = 0.5f;

    public float PauseTimeMin = 1.0f;
    public float PauseTimeMax = 1.5f;
    public float AnimateTime = 0.5f;
    /// <summary>
    /// A positive value is the seconds of drawing left; a negative value is the seconds of pause
    /// left.
    /// </summary>
    private float TimeToAnimate = 0.0f;

    // Use this for initialization
    protected void Start()
    {
        if (LineRend == null) LineRend = gameObject.GetComponent<LineRenderer>();
        LineRend.SetVertexCount(1);
    }

    // Update is called once per frame
    protected void Update()
    {
        if (TimeToAnimate > 0.0f)
        {
            Vector3 LastPosition = StartPoint.transform.localPosition;
            int counter = 1;
            LineRend.SetPosition(0, StartPoint.transform.localPosition);
            LineRend.sortingLayerName = "FXs";
            // Stops when the last point is within about 0.95 × ArcLength of the end (0.9 in
            // squared terms) or after 100 points, so the line has at most 101 vertices.
            while (counter < 100 && (EndPoint.transform.localPosition - LastPosition).sqrMagnitude > ArcLength * ArcLength * 0.9f)
            {
                LineRend.SetVertexCount(counter + 1);
                Vector3 newVector = EndPoint.transform.localPosition - LastPosition;
                newVector.Normalize();
                newVector = Randomize(newVector, Inaccuracy);
                newVector *= UnityEngine.Random.Range(ArcLength * ArcVariation, ArcLength);
                newVector += LastPosition;
                LineRend.SetPosition(counter, newVector);
                LastPosition = newVector;
                counter++;
            }
            // Always appends EndPoint, so the arc ends exactly on the target even when the last
            // jittered step falls short of it.
            LineRend.SetVertexCount(counter + 1);
            LineRend.SetPosition(counter, EndPoint.transform.localPosition);
            TimeToAnimate -= Time.deltaTime;

            // Starts a pause. For example, with PauseTimeMin 1.0 and PauseTimeMax 1.5 the timer
            // becomes something like -1.2, and the pause lasts that many seconds.
            if (TimeToAnimate < float.Epsilon)
                TimeToAnimate = -UnityEngine.Random.Range(PauseTimeMin, PauseTimeMax);
        }
        else {
            LineRend.SetVertexCount(1);
            TimeToAnimate += Time.deltaTime;
            if (TimeToAnimate > 0.0f)
                TimeToAnimate = AnimateTime;
        }
    }

    Vector3 Randomize(Vector3 newVector, float devation)
    {
        // Adds up to ±0.1 × deviation on each axis and then normalizes again. With Inaccuracy 0.5,
        // each axis of the unit direction shifts by at most 0.05.
        newVector += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)) * devation;
        newVector.Normalize();
        return newVector;
    }

    public void Play()
    {
        gameObject.SetActive(true);
        TimeToAnimate = AnimateTime;

        if (Point1Particles != null)
        {
            Point1Particles.Play();
        }

        if (Point2Particles != null)
        {
            Point2Particles.Play();
        }
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }
}
