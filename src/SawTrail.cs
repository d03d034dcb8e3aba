/*
 * Reveals and hides a trail made of several sprites, one part after another. Awake attaches a
 * SawTrailPart to each sprite's object. Show and Hide run coroutines that give each part an equal
 * share of the total time and start the next part once the current part's alpha crosses a
 * threshold, then wait until every part reports Inactive. InTransition stays true for the whole
 * run, and IsVisible is updated only when the run ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SawTrail : MonoBehaviourExt
{
    private readonly List<SawTrailPart> trailParts = new List<SawTrailPart>();

    /// <summary>
    /// Shared by both directions: on show, the next part starts once alpha rises to this value; on
    /// hide, once alpha drops to it. For example, 0.5 makes neighbouring fades overlap by half.
    /// </summary>
    public float SpritePartAlphaTreshooldOnShow;

    public List<SpriteRenderer> Sprites;

    public bool InTransition { get; private set; }

    public bool IsVisible { get; private set; }

    protected void Awake()
    {
        if (Sprites.Count == 0)
        {
            Warning("Saw trail not contain any sprite");
        }
        InitSprites();
        InTransition = false;
        IsVisible = false;
    }

    private void InitSprites()
    {
        trailParts.Clear();
        foreach (var sprite in Sprites)
        {
            // Parts follow the order of Sprites, which sets the order they appear and disappear
            // in.
            trailParts.Add(sprite.gameObject.AddComponent<SawTrailPart>());
        }
    }

    public void Show(float timeTrailSawShow)
    {
        InTransition = true;
        StartCoroutine(ShowInternal(timeTrailSawShow));
    }

    private IEnumerator ShowInternal(float timeTrailSawShow)
    {
        foreach (var trailPart in trailParts)
        {
            // The total time is split evenly, so 1.0 s over 4 parts gives each part 0.25 s. With
            // no parts, this loop body never runs and the division is never reached.
            trailPart.Show(timeTrailSawShow / trailParts.Count);

            while (trailPart.Visibility < SpritePartAlphaTreshooldOnShow)
            {
                yield return 0;
            }
        }

        var showDone = false;
        while (!showDone)
        {
            showDone = true;
            foreach (var trailPart in trailParts)
            {
                if (trailPart.State != SawTrailPart.SawPartState.Inactive)
                {
                    showDone = false;
                    break;
                }
            }
            // The yield also runs on the pass that finds all parts done, so completion is always
            // reported at least one frame later.
            yield return 0;
        }
        InTransition = false;
        IsVisible = true;
    }

    public void Hide(float timeTrailSawHide)
    {
        InTransition = true;
        StartCoroutine(HideInternal(timeTrailSawHide));
    }

    private IEnumerator HideInternal(float timeTrailSawHide)
    {
        foreach (var trailPart in trailParts)
        {
            trailPart.Hide(timeTrailSawHide / trailParts.Count);

            while (trailPart.Visibility > SpritePartAlphaTreshooldOnShow)
            {
                yield return 0;
            }
        }

        var hideDone = false;
        while (!hideDone)
        {
            hideDone = true;
            foreach (var trailPart in trailParts)
            {
                if (trailPart.State != SawTrailPart.SawPartState.Inactive)
                {
                    hideDone = false;
                    break;
                }
            }
            yield return 0;
        }
        InTransition = false;
        IsVisible = false;
    }

    /// <summary>
    /// Switches every sprite off at once with no fade, and leaves InTransition and IsVisible
    /// unchanged.
    /// </summary>
    public void ForceHide()
    {
        foreach (var sprite in Sprites)
        {
            sprite.gameObject.SetActive(false);
        }
    }
}
