/*
 * Status-effect icon. SetIcon loads the texture for a status id from resources and returns false,
 * leaving StatusId unchanged, when none exists. SetProgress sets the blackout fill.
 */
using UnityEngine;

public class HudStatusIcon : MonoBehaviour
{
    public UITexture Icon;    
    public UISprite Blackout;

    public string StatusId { get; private set; }

    public bool SetIcon(string statusId)
    {
        Texture icon = Resources.Load<Texture>("Units/Heroes/Common/StatusesIcons/" + statusId);
        if (!icon)
        {
            return false;
        }
        
        StatusId = statusId;
        Icon.mainTexture = icon;
        return true;
    }


    public void SetProgress(float value01)
    {
        Blackout.fillAmount = value01;
    }
}
