/*
 * On Awake, walks every sprite and label under this object, inactive ones included. It picks atlas
 * variants to suit the screen and replaces label texts that are localization keys.
 */
using UnityEngine;

public class NGUIRootIOs : MonoBehaviour
{
    private const string ATLAS_SUFFIX_SD = "_sd";
    private const string ATLAS_SUFFIX_HD = "_hd";

    private void Awake()
    {
        this.SwitchAtlases();
        this.LocalizeLabels();
    }

    private void SwitchAtlases()
    {
        bool useHD = Utility.IsRetina;

        UISprite[] sprites = this.gameObject.GetComponentsInChildren<UISprite>( true );

        // Only sprites whose atlas replacement carries the other suffix are switched. E.g. with
        // IsRetina false, an atlas named Main whose replacement is Main_hd gets Main_sd loaded
        // from Resources; later sprites on that atlas no longer match, so the load happens once.
        string currentSuff = useHD ? ATLAS_SUFFIX_SD : ATLAS_SUFFIX_HD;
        string newSuff = ( useHD ) ? ATLAS_SUFFIX_HD : ATLAS_SUFFIX_SD;

        foreach ( UISprite spr in sprites )
        {
            if ( spr.atlas != null && spr.atlas.replacement != null && spr.atlas.replacement.gameObject != null 
                && ( spr.atlas.gameObject.name + currentSuff == spr.atlas.replacement.gameObject.name ) )
            {
                GameObject atlasObj = Resources.Load<GameObject>( spr.atlas.gameObject.name + newSuff );
                if (atlasObj != null)
                {
                    spr.atlas.replacement = atlasObj.GetComponent<UIAtlas>();
                    Debug.Log("Loading atlas '" + spr.atlas.gameObject.name + newSuff + "'!");
                }
                else
                {
                    Debug.Log("Failed to load!");
                }
            }
        }  
    }

    private void LocalizeLabels()
    {
        UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>( true );
        foreach ( UILabel label in labels )
        {
            // The label's current text is the lookup key; a text with no translation is left as it
            // is.
            string tmpKey = label.text;
            if ( !string.IsNullOrEmpty( tmpKey ) )
            {
                if ( CymeVik.Localization.AllLocalizedStrings.ContainsKey( tmpKey ) )
                {
                    label.text = CymeVik.Localization.AllLocalizedStrings[tmpKey];
                }
            }
        }
    }
}
