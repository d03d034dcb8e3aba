/*
 * Fades a single sprite's alpha in or out over a given time, one step per frame in Update. Show
 * activates the object and starts raising alpha, and Hide starts lowering it. The part returns to
 * Inactive once alpha is almost 1 or almost 0, and a finished hide also deactivates the object.
 * Visibility exposes the current alpha so the owning trail can poll it.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SawTrailPart : MonoBehaviourExt
{
    protected SpriteRenderer Sprite;
    protected float TimeForShow;

    public SawPartState State { get; private set; }

    public float Visibility { get { return Sprite.color.a; } }

    protected void Awake()
    {
        Sprite = GetComponent<SpriteRenderer>();
        // Parts start inactive and fully transparent, so a Show always fades in from zero.
        gameObject.SetActive(false);
        ForceHide();
    }

    protected void Update()
    {
        if (State == SawPartState.Inactive)
            return;

        var sourceAlpha = Sprite.color.a;
        if (State == SawPartState.Show)
        {
            // Alpha changes by 1/TimeForShow per second. For example, with TimeForShow 0.25 alpha
            // rises by 4 per second and goes from 0 to 1 in a quarter second, clamped at 1.
            sourceAlpha = Mathf.Clamp01(sourceAlpha + (1f / TimeForShow * Time.deltaTime));
            Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, sourceAlpha);

            // The near-1 and near-0 bounds end the fade without relying on an exact float
            // comparison.
            if (sourceAlpha > 0.99999)
            {
                State = SawPartState.Inactive;
            }
        }
        else if (State == SawPartState.Hide)
        {
            sourceAlpha = Mathf.Clamp01(sourceAlpha - (1f / TimeForShow * Time.deltaTime));
            Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, sourceAlpha);

            if (sourceAlpha < 0.001)
            {
                State = SawPartState.Inactive;
                gameObject.SetActive(false);
            }
        }

    }

    public void Show(float time)
    {
        State = SawPartState.Show;
        TimeForShow = time;
        gameObject.SetActive(true);
    }

    public void Hide(float time)
    {
        // Hide does not reactivate the object, so it only has an effect on a part that is still
        // active.
        TimeForShow = time;
        State = SawPartState.Hide;
    }

    public void ForceHide()
    {
        Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, 0);
        gameObject.SetActive(false);
    }

    public enum SawPartState
    {
        Inactive,
        Show,
        Hide
    }
}
