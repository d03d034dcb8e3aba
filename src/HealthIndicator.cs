/*
 * Draws a health bar by stretching and sliding the Value sprite according to the health fraction,
 * and hides the whole bar when health is near full.
 */
using UnityEngine;

public class HealthIndicator : MonoBehaviourExt
{
    [HideInInspector]
    public SpriteRenderer Background;
    [HideInInspector]
    public SpriteRenderer Foreground;
    [HideInInspector]
    public SpriteRenderer Value;
    public float MaxPositionX;
    public float MinScaleX = 0.01f;
    public float MaxScaleX = 1.0f;
    public float MinPositionX = -1.7f;
    private float curHealth;

    /// <summary>
    /// When the Value check passes, the bar starts at full health, which hides it until damage is
    /// taken.
    /// </summary>
    public void Awake()
    {
        CheckProperty(Background, "Background");
        CheckProperty(Foreground, "Foreground");
        if (CheckProperty(Value, "Value"))
        {
            UpdateHealth(1);
        }
    }

    public void UpdateHealth(float health01)
    {
        curHealth = health01;
        // Scale and position lerp by the same fraction. With the defaults, health 0.5 gives scale
        // x 0.505 and a position halfway between -1.7 and MaxPositionX. The bar is hidden at 0.99
        // and above.
        Value.transform.localScale = new Vector3(Mathf.Lerp(MinScaleX, MaxScaleX, curHealth), Value.transform.localScale.y, Value.transform.localScale.z);
        Value.transform.localPosition = new Vector3(Mathf.Lerp(MinPositionX, MaxPositionX, curHealth), Value.transform.localPosition.y, Value.transform.localPosition.z);
        gameObject.SetActive(curHealth < 0.99);
    }
}
