/*
 * Animates an experience bar from one total to another, one level at a time. StartAnimate resets
 * the state, finds the end level, sets up the first level through animateNextLevel and applies a
 * start delay. FixedUpdate then grows hitValue toward the slider value, updating labels through
 * updateBar. When a level fills and more remain, StartLevelupAnimation plays a tween. After
 * LevelupAnimationSeconds the next level begins. Animation stops once the shown experience reaches
 * endExp.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
[ExecuteInEditMode]
public class ExpBarController : MonoBehaviour
{
    public UISprite HitOverlaySprite;
    public UILabel LevelLabel;
    public UILabel ExpLabel;
    public UILabel ExpToLevelupLabel;
    public GameObject LevelupAnimation;
    public float LevelupAnimationSeconds;    

    public float HitAnimationSpeed = 0.1f;
    public float startAnimationDelay = 1f;

    bool animating = false;

    /// <summary>
    /// startExp to nextExp is the stretch being shown, and endExp is the final total.
    /// </summary>
    int startExp = 0;
    int nextExp = 0;
    int endExp = 0;
    float animateDelay = 0;
    float levelupAnimateDelay = 0;

    int startLvl = 0;
    int startLvlExp = 0;
    int nextLvlExp = 0;
    int endLvl = 0;
    /// <summary>
    /// Fraction of the current level's bar shown as filled, from 0 to 1; expBar.value is the target
    /// fraction for this level.
    /// </summary>
    float hitValue = 0;

    UISlider expBar;    

    public void StartAnimate(int startExp_, int endExp_)
    {
        resetAnimation();
        nextExp = startExp_;
        endExp = endExp_;
        endLvl = StatsDB.GetLevelForExperience(endExp_);
        
        animateNextLevel();
        animateDelay = startAnimationDelay;
    }

    void animateNextLevel()
    {
        // Example, if levels 3 and 4 started at 300 and 400: with startExp 350 and endExp 450 at
        // level 4, startLvl 3 is below endLvl, so nextExp is 400. The hit starts at 0.5 and the
        // target is 1.
        startExp = nextExp;
        startLvl = StatsDB.GetLevelForExperience(startExp);
        startLvlExp = StatsDB.GetExpForLevel(startLvl);
        nextLvlExp = StatsDB.GetExpForLevel(startLvl + 1);
        nextExp = startLvl < endLvl ? nextLvlExp : endExp;

        // A start exactly on a level threshold shows an empty bar.
        if (startExp > startLvlExp)
        {
            hitValue = Mathf.InverseLerp(startLvlExp, nextLvlExp, startExp);
        }
        else
        {
            hitValue = 0;
        }

        if (startLvl >= endLvl)
        {   
            expBar.value = Mathf.InverseLerp(startLvlExp, nextLvlExp, endExp);
        }
        else
        {
            expBar.value = 1;
        }
        updateBar();
    }

    void updateBar()
    {
        // Turns hitValue back into experience; thresholds 300 and 400 with hit 0.5 give 350. The
        // guard adds nothing when both thresholds are equal.
        int curExp = startLvlExp + (startLvlExp < nextLvlExp ? Mathf.FloorToInt(Mathf.Lerp(0, nextLvlExp - startLvlExp, hitValue)) : 0);

        string levelStr;
        string expStr;
        float progress;
        int expToNext;

        HeroInfoContainer.ExprienceDisplayValues(curExp, out levelStr, out expStr,  out progress, out expToNext);

        LevelLabel.text = levelStr;
        ExpLabel.text = expStr;
        // hitValue is replaced with the progress value returned for curExp.
        hitValue = progress;
        if (expToNext > 0)
        {
            int nextLvl = StatsDB.GetLevelForExperience(curExp) + 1;
            ExpToLevelupLabel.text = string.Format(CymeVik.Localization.LocalizedString("UI_GAMEPLAY_GAME_RESULTS_EXP_TO_LEVEL_UP"), expToNext, nextLvl + 1);
            ExpToLevelupLabel.gameObject.SetActive(true);
        }
        else
        {
            ExpToLevelupLabel.gameObject.SetActive(false);
        }

        // The animation keeps going only while the shown experience is below endExp.
        animating = curExp < endExp;
        if (animating && hitValue < expBar.value)
        {
            HitOverlaySprite.gameObject.SetActive(true);
            // The overlay covers the gap between shown fill and target. For example, target 1 and
            // hit 0.5 give a region from 0.5 to 1.
            HitOverlaySprite.drawRegion = new Vector4(1f - (expBar.value - hitValue), 0f, 1f, 1f);
        }
        else
        {
            HitOverlaySprite.gameObject.SetActive(false);
        }
    }

    protected void Awake()
    {
        expBar = GetComponent<UISlider>();
    }

	protected void Start () {
        if (!animating)
        {
            resetAnimation();
        }
	}

    void resetAnimation()
    {
        HitOverlaySprite.gameObject.SetActive(false);
        animating = false;
        animateDelay = 0;
    }
	
	protected void FixedUpdate () {
        if (animating)
        {
            if (animateDelay > float.Epsilon)
            {
                animateDelay -= Time.deltaTime;
                if (animateDelay > float.Epsilon)
                {
                    return;
                }
                else
                {
                    // -1 marks the delay as spent, so later ticks skip this branch.
                    animateDelay = -1;
                }
            }

            if (levelupAnimateDelay > float.Epsilon)
            {
                levelupAnimateDelay -= Time.deltaTime;
                if (levelupAnimateDelay > float.Epsilon)
                {
                    return;
                }
                else
                {
                    // When the level-up pause ends, the tween object is hidden and the next level
                    // starts, with startExp set to that level's threshold.
                    levelupAnimateDelay = -1;
                    LevelupAnimation.gameObject.SetActive(false);
                    animateNextLevel();
                }
            }

            // Grows by HitAnimationSpeed per second, capped at the target; at 0.1 a full bar takes
            // ten seconds.
            hitValue = Mathf.Clamp(hitValue + Time.deltaTime * HitAnimationSpeed, 0, expBar.value);

            if (hitValue < expBar.value)
            {
                updateBar();
            }
            else if (startLvl != endLvl)
            {
                StartLevelupAnimation();
            }
            else
            {
                // On the last level, reaching the target recomputes the stretch, and updateBar
                // then clears animating once curExp reaches endExp.
                animateNextLevel();
            }
        }
	}

    private void StartLevelupAnimation()
    {
        ExpToLevelupLabel.gameObject.SetActive(false);
        LevelupAnimation.gameObject.SetActive(true);        
        // FixedUpdate waits this long before calling animateNextLevel.
        levelupAnimateDelay = LevelupAnimationSeconds;

        LevelupAnimation.GetComponent<UITweener>().enabled = true;
        LevelupAnimation.GetComponent<UITweener>().ResetToBeginning();
        LevelupAnimation.GetComponent<UITweener>().PlayForward();

        int curLvl = StatsDB.GetLevelForExperience(nextLvlExp);
        int newLvlExp = nextLvlExp - startLvlExp;
        LevelLabel.text = string.Format(CymeVik.Localization.LocalizedString("UI_HERO_INFO_LVL"), curLvl + 1);
        if (curLvl < StatsDB.GetLevelCap())
        {
            ExpLabel.text = string.Format(CymeVik.Localization.LocalizedString("UI_HERO_INFO_EXPERIENCE"), newLvlExp, 100);
        }
        else
        {
            ExpLabel.text = CymeVik.Localization.LocalizedString("UI_HERO_INFO_EXPERIENCE_MAX");
        }
        HitOverlaySprite.gameObject.SetActive(false);
        // Keeps the bar full while the level-up tween plays.
        hitValue = 1;
    }
}
