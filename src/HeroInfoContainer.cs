/*
 * Fills a hero summary panel with name, class, level, experience bar and icon from a HeroStats.
 * The level and experience text come from the public static ExprienceDisplayValues, which can also
 * be called without a panel.
 */
using UnityEngine;
using CymeVik;

public class HeroInfoContainer : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel ClassNameLabel;
    public UILabel LevelLabel;
    public UIProgressBar ExperienceBar;
    public UILabel ExperienceLabel;
    public UITexture HeroIcon;

    public void SetHero(HeroStats hero)
    {
        NameLabel.text = hero.HeroName;
        ClassNameLabel.text = Localization.GetHeroClassName(hero.HeroId);
        string level, experience;
        float barValue;
        int toLevelup;
        ExprienceDisplayValues(hero.Experience, out level, out experience, out barValue, out toLevelup);
        LevelLabel.text = level;
        ExperienceLabel.text = experience;
        ExperienceBar.value = barValue;
        HeroStats.LoadIcon(hero.HeroId, hero.IconId, HeroIcon);
    }

    /// <summary>
    /// StatsDB gives a zero-based level, shown plus one. When the next level has a positive
    /// experience requirement, progress is measured within the current level. For example,
    /// thresholds of 100 and 250 with 175 experience give 75 of 150: bar 0.5, 50% and 75 to level
    /// up. A requirement that is not positive means max level, with a full bar and zero to go.
    /// </summary>
    public static void ExprienceDisplayValues(int experience, out string lvlString, out string expString, out float expBarValue, out int expToLevelup)
    {
        int level = StatsDB.GetLevelForExperience(experience);
        lvlString = string.Format(Localization.LocalizedString("UI_HERO_INFO_LVL"), level + 1);
        int nextLevelExperience = StatsDB.GetExpForLevel(level + 1);
        if (nextLevelExperience > 0)
        {
            int prevLevelExp = StatsDB.GetExpForLevel(level);
            int currentLevelExp = experience - prevLevelExp;
            int levelExp = nextLevelExperience - prevLevelExp;
            float expPercentage = Mathf.Clamp01(Mathf.InverseLerp(0f, levelExp, currentLevelExp));
            expBarValue = expPercentage;
            expPercentage = Mathf.Clamp(expPercentage * 100f, 0, 100);
            expString = string.Format(Localization.LocalizedString("UI_HERO_INFO_EXPERIENCE"), currentLevelExp, expPercentage);
            expToLevelup = Mathf.Max(0, levelExp - currentLevelExp);
        }
        else
        {
            expString = Localization.LocalizedString("UI_HERO_INFO_EXPERIENCE_MAX");
            expBarValue = 1f;
            expToLevelup = 0;
        }
    }
}
