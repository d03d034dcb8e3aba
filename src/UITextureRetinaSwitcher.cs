/*
 * Sets the texture from Resources before the base Awake runs. The path is the stored name plus the
 * resolution suffix, e.g. icon becomes icon_sd while IsRetina returns false. A missing resource
 * leaves the texture empty.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/NGUI Texture retina switcher")]
public class UITextureRetinaSwitcher : UITexture
{
    [HideInInspector]
    [SerializeField]
    private string mTextureName = string.Empty;

    protected override void Awake()
    {
        LoadTexture();

        base.Awake();
    }

    private void LoadTexture()
    {
        string path = mTextureName + (Utility.IsRetina ? Utility.HD_SUFFIX : Utility.SD_SUFFIX);
        Texture tx = Resources.Load<Texture>(path);

        mainTexture = tx;
    }
}
