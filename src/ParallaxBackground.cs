/*
 * Shifts this sprite horizontally by movementFraction of the main camera's travel since Start,
 * plus a smoothed device-tilt offset; vertical motion is ignored.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    private const float accMultiplier = 1.0f;
    private const float accDampen = 3.0f;

    public float movementFraction;
    private float currentAccDelta;

    private Vector3 initialCameraPosition = Vector3.zero;
    private Vector3 initialSpritePosition = Vector3.zero;

    void Start()
    {
        initialCameraPosition = Camera.main.transform.position;
        initialSpritePosition = transform.localPosition;
    }

    void Update()
    {
        Vector3 cameraDelta = movementFraction * (Camera.main.transform.position - initialCameraPosition);

        float acc = accMultiplier * movementFraction * Input.acceleration.x;
        // Each frame's step is 3 × deltaTime of the remaining gap, so the offset eases toward the
        // target; at 60 fps it closes about 5% of the gap per frame.
        currentAccDelta = Mathf.MoveTowards(currentAccDelta, acc, accDampen * Mathf.Abs(currentAccDelta - acc) * Time.deltaTime);
        cameraDelta += new Vector3(currentAccDelta, 0.0f, 0.0f);

        transform.localPosition = initialSpritePosition + new Vector3(cameraDelta.x, 0.0f, 0.0f);
    }
}
