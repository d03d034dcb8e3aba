/*
 * Holds one hero icon texture and reloads it through HeroStats.LoadIcon only when the hero id or
 * the icon id differs from the one shown last.
 */
using UnityEngine;
using CymeVik;

public class HeroIconContainer : MonoBehaviour
{
    public UITexture IconRoot;

    private PlayerInfo.HeroId CurrentHeroId;
    private string CurrentIconId = string.Empty;

    public void ShowIcon(PlayerInfo.HeroId heroId, string iconId)
    {
        if (CurrentHeroId != heroId || CurrentIconId != iconId)
        {
            HeroStats.LoadIcon(heroId, iconId, IconRoot);
            CurrentHeroId = heroId;
            CurrentIconId = iconId;
        }
    }
}
