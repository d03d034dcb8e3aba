/*
 * Rename dialog for either the player or the active hero. Show picks the starting text and the
 * rename request that the OK button will send, and the server reply decides whether the dialog
 * closes.
 */
using System;
using CymeVik;
using UnityEngine;

public class EnterNamePopup : MonoBehaviour
{
    public enum EditType
    {
        EditPlayerName,
        EditHeroName
    }

    /// <summary>
    /// Set by Show to OnPlayerRename or OnHeroRename and called by OkButtonPressed, so Show must
    /// run before OK can be pressed.
    /// </summary>
    private Action OkButtonAction;

    public UIInput InputText;
    public UIButton CancelButton;
    public UIButton OkButton;

    private string Value; // Initial value

    public void Show(EditType editType)
    {
        switch (editType)
        {
        case EditType.EditPlayerName:
            Value = PlayerInfo.Instance.PlayerName;
            OkButtonAction = OnPlayerRename;
            break;
        case EditType.EditHeroName:
            Value = PlayerInfo.ActiveHero.HeroName;
            OkButtonAction = OnHeroRename;
            break;
        }

        InputText.value = Value;
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("Show");
        InputText.isSelected = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnSubmit()
    {
        // The OK button appears only when the text differs from the starting value and is not
        // blank after trimming. This method only shows the button and never hides it.
        if (InputText.value != Value && InputText.value.Trim().Length > 0)
            OkButton.gameObject.SetActive(true);
    }

    public void OkButtonPressed()
    {
        OkButtonAction();
    }

    public void OnPlayerRename()
    {
        Connection.ConnectionManager.Instance.PlayerRename(new Connection.PlayerRenameContext(InputText.value, RenameResult));
    }

    public void OnHeroRename()
    {
        Connection.ConnectionManager.Instance.HeroRename(new Connection.HeroRenameContext(InputText.value, RenameResult));
    }

    public void RenameResult(Connection.ConnectionHandlerContext ctx)
    {
        if (ctx.Success)
        {
            Hide();
        }
        else
        {
            // On failure the OK button is hidden again until a later submit qualifies.
            OkButton.gameObject.SetActive(false);
            ShowNameErrorPopup(ctx.ErrorCode);
        }
    }

    void ShowNameErrorPopup(Connection.ErrorCode error)
    {
    }
}
