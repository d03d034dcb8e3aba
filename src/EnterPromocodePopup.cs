/*
 * Promo code dialog: Show clears the input and hides OK, OnSubmit shows OK only for text that is
 * not blank after trimming, and OK sends the code to the server. The reply opens an accepted or a
 * declined info popup, and the dialog hides in both cases.
 */
using CymeVik;
using UnityEngine;

public class EnterPromocodePopup : MonoBehaviour
{
    public UIInput InputText;
    public UIButton CancelButton;
    public UIButton OkButton;

    public void Show()
    {
        InputText.value = string.Empty;
        gameObject.SetActive(true);
        OkButton.gameObject.SetActive(false);
        GetComponent<Animator>().Play("Show");
        InputText.isSelected = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnSubmit()
    {
        string value = InputText.value.Trim();

        OkButton.gameObject.SetActive(!string.IsNullOrEmpty(value));
    }

    public void OkButtonPressed()
    {
        string value = InputText.value.Trim();
        if (!string.IsNullOrEmpty(value))
        {
            // The blank check uses the trimmed text, but the untrimmed InputText.value is what
            // gets sent.
            Connection.ConnectionManager.Instance.UsePromocode(new Connection.UsePromocodeContext(InputText.value, OnUsePromocodeDone));
        }
    }

    public void OnUsePromocodeDone(Connection.ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(
                Localization.LocalizedString("UI_SETTINGS_POPUP_PROMOCODE_ACCEPTED_HEADER"),
                Localization.LocalizedString("UI_SETTINGS_POPUP_PROMOCODE_ACCEPTED_MESSAGE"), null));
        }
        else
        {
            OkButton.gameObject.SetActive(false);
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(
                Localization.LocalizedString("UI_SETTINGS_POPUP_PROMOCODE_DECLINED_HEADER"),
                Localization.LocalizedString("UI_SETTINGS_POPUP_PROMOCODE_DECLINED_MESSAGE"), null));
        }
        // Hide runs after whichever info popup was opened, so the dialog closes on success and on
        // failure.
        Hide();
    }
}
