/*
 * Mask variant that activates itself and its sprite at Init and leaves UpdateVisibility empty,
 * staying shown.
 */
using UnityEngine;

namespace Tutorial
{
    public class FadeOutMaskAllTimeActive : FadeOutMask
    {
        protected override void Init()
        {
            gameObject.SetActive(true);
            SpriteRenderer.enabled = true;
        }

        protected override void UpdateVisibility()
        {
        }
    }
}
