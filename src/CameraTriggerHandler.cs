/*
 * At startup, reshapes its BoxCollider2D into a full-height strip one viewport wide, offset
 * sideways from the view centre, then relays 2D trigger enter, stay and exit events to any
 * assigned delegates.
 */
using UnityEngine;

public class CameraTriggerHandler : MonoBehaviour
{
    public delegate void TriggerHandler(CameraTriggerHandler sender, Collider2D collided);

    public TriggerHandler handlerEnter;
    public TriggerHandler handlerStay;
    public TriggerHandler handlerExit;
    public float noScrollZone = 1.0f;

	void Start ()
    {
        float relative = (float)Screen.height / (float)Screen.width;

        // On a 1920x1080 screen relative is 0.5625, so noScrollZone 1 puts the strip's inner edge
        // at viewport x 0.78 and its outer edge at 1.78; a negative value mirrors it to the left.
        Vector3 A = Camera.main.ViewportToWorldPoint(new Vector3(0.5f + 0.5f * relative * noScrollZone, 1.0f, 0.0f));
        Vector3 B = Camera.main.ViewportToWorldPoint(new Vector3(0.5f + 0.5f * relative * noScrollZone + Mathf.Sign(noScrollZone), 0.0f, 0.0f));

        gameObject.GetComponent<BoxCollider2D>().size = new Vector2(Mathf.Abs(A.x - B.x), Mathf.Abs(A.y - B.y));
        gameObject.GetComponent<BoxCollider2D>().offset = new Vector2((A.x + B.x) / 2.0f, (A.y + B.y) / 2.0f);
        gameObject.transform.localPosition = Vector3.zero;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (handlerEnter != null)
            handlerEnter(this, other);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (handlerStay != null)
            handlerStay(this, other);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (handlerExit != null)
            handlerExit(this, other);
    }
}
