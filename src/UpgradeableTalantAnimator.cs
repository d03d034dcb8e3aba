/*
 * Each frame, copies the three fill amounts and invert flags from the public fields onto the three
 * sprites. Doing this in LateUpdate applies values that changed earlier in the same frame.
 */
using UnityEngine;

public class UpgradeableTalantAnimator : MonoBehaviour {

    public UISprite spriteUp;
    public UISprite spriteCenter;
    public UISprite spriteDown;

    public bool fillInvertUp;
    public bool fillInvertCenter;
    public bool fillInvertDown;

    public float fillAmountUp;
    public float fillAmountCenter;
    public float fillAmountDown;

    void LateUpdate()
    {
        spriteUp.fillAmount = fillAmountUp;
        spriteCenter.fillAmount = fillAmountCenter;
        spriteDown.fillAmount = fillAmountDown;

        spriteUp.invert = fillInvertUp;
        spriteCenter.invert = fillInvertCenter;
        spriteDown.invert = fillInvertDown;
    }
}
