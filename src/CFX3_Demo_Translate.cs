/*
 * Sets a random start orientation once, masked per axis, then moves the object along its own local
 * axis at speed units per second.
 */
using UnityEngine;

public class CFX3_Demo_Translate : MonoBehaviour
{

    public float speed = 30;
    public Vector3 rotation = Vector3.forward;
    public Vector3 axis = Vector3.forward;
    public bool gravity = false;

    Vector3 dir;
    void Start()
    {
        dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
        // Scale multiplies each component, so a zero in rotation pins that angle at 0; the default
        // forward keeps only a random z angle.
        dir.Scale(rotation);
        transform.localEulerAngles = dir;
    }
    void Update()
    {
        transform.Translate(axis * speed * Time.deltaTime, Space.Self);
    }
}
