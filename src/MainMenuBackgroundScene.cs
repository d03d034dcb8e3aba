/*
 * Forwards Show and Hide to the assigned LoopRenderScene.
 */
using UnityEngine;

public class MainMenuBackgroundScene : MonoBehaviour
{
    public LoopRenderScene SceneRenderer;

    public void Show()
    {
        SceneRenderer.Show();
    }

    public void Hide()
    {
        SceneRenderer.Hide();
    }
}
