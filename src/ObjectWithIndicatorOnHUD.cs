/*
 * Shows an off-screen indicator for the object it is attached to. Start creates the indicator
 * under the HUD's enemy-indicator container. Update projects the object through the main camera
 * and hides the indicator while the object is in view or Disable is set. Otherwise it pins the
 * indicator to the screen edge, facing left or right. OnDestroy removes the indicator.
 */
using UnityEngine;

public class ObjectWithIndicatorOnHUD : MonoBehaviour
{
    public GameObject IndicatorPrefab;
    public int IndicatorScreenBorderOffset;

    GameObject indicatorsContainer;
    Camera uiCamera;
    Camera gameCamera;
    bool isVisible;
    GameObject indicator;

    public bool Disable = false;
	
	void Start ()
	{
        indicatorsContainer = GameLoader.Game.UI.HUD.EnemiesIndicatorsContainer;

        gameCamera = Camera.main;
        // The UI camera is the one rendering the container's layer, so viewport points map into
        // HUD space.
        uiCamera = NGUITools.FindCameraForLayer(indicatorsContainer.layer);
        
        indicator = GameObject.Instantiate(IndicatorPrefab) as GameObject;
        Vector3 scale = indicator.transform.localScale;
        indicator.transform.parent = indicatorsContainer.transform;
        indicator.transform.localPosition = Vector3.zero;
        indicator.transform.localRotation = Quaternion.identity;
        indicator.transform.localScale = scale;
	}

    void OnDestroy()
    {
        if (indicator)
        {
            Destroy(indicator);
            indicator = null;
        }
    }
	
	void Update () 
	{
        Vector2 viewportPoint = gameCamera.WorldToViewportPoint(this.transform.position);
        bool onScreen = viewportPoint.x >= 0 && viewportPoint.y >= 0 && viewportPoint.x <= 1 && viewportPoint.y <= 1;
        // Disable counts as being on screen, so it hides the indicator.
        onScreen = onScreen || Disable;
        if (onScreen != isVisible)
        {
            isVisible = onScreen;
            if (onScreen)
            {
                indicator.SetActive(false);
            }
            else
            {
                indicator.SetActive(true);                
            }
        }

        if (!onScreen)
        {
            indicator.transform.rotation = vpToRotation(viewportPoint);

            // The pixel offset becomes viewport units: 20 pixels on a 1000-pixel-wide screen gives
            // 0.02, which keeps x between 0.02 and 0.98.
            float vpOffsetX = IndicatorScreenBorderOffset / (float) Screen.width;
            float vpOffsetY = IndicatorScreenBorderOffset / (float) Screen.height;

            viewportPoint.x = Mathf.Clamp(viewportPoint.x, vpOffsetX, 1 - vpOffsetX);
            viewportPoint.y = Mathf.Clamp(viewportPoint.y, vpOffsetY, 1 - vpOffsetY);

            Vector3 worldPoint = uiCamera.ViewportToWorldPoint(viewportPoint);
            indicator.transform.position = worldPoint;
        }
	}

    Quaternion vpToRotation(Vector2 vpPoint)
    {
        // Objects left of the view turn the indicator 180 degrees about the up axis; every other
        // direction uses the default rotation.
        if (vpPoint.x < 0)//left
        {
            return Quaternion.AngleAxis(180, Vector3.up);
        }
        return Quaternion.identity;
    }
}
