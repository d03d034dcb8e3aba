/*
 * Shows or hides its GameObject; when shown, sets the bar to the progress clamped to 0–1 (1.3
 * becomes 1) and the hint text.
 */
using UnityEngine;

public class ConnectionDownloadingIndicator : MonoBehaviour
{
    public UIProgressBar ProgressBar;
    public UILabel       DownloadingHint;

    public void ShowProgress(bool show, float progress01 = 0, string hintText = "")
    {
        gameObject.SetActive(show);

        if (show)
        {
            ProgressBar.value = Mathf.Clamp01(progress01);
            DownloadingHint.text = hintText;
        }
    }
}
