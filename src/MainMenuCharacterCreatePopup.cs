/*
 * Runs the new-hero flow: the player picks a class cell, then enters a name that is checked
 * locally and by the server before the hero is created. Picking a class plays the hide animation
 * on every cell and opens the name popup; as each cell's animation ends, onCellHideAnimationDone
 * keeps only the chosen cell visible. Cancelling clears the choice and plays the show animation
 * again. The create button appears only after the server accepts the name. A successful creation
 * closes the popup and raises OnPopupClosed with true, while Back raises it with false.
 */
using CymeVik;
using Common;
using UnityEngine;
using System;
using Localization = CymeVik.Localization;

public class MainMenuCharacterCreatePopup : MonoBehaviour
{
	/// <summary>
	/// Both limits apply to the trimmed name and are inclusive: 3 to 16 characters.
	/// </summary>
	private const int HeroNameMinLength = 3, HeroNameMaxLength = 16;
	
	public MainMenuCharacterCreateClassCell[] ClassCells;
	public GameObject NamePopup;
	public UIInput NameInput;
	public UIInput HeroNameText;
	public GameObject CreateHeroButton;
	public UIButton SettingsButton;
	public UIButton BackButton;

	private PlayerInfo.HeroId selectedHeroId;
	
	public event Action<bool> OnPopupClosed;

	public void ShowPopup()
	{
		Connection.ConnectionManager.Instance.LogScreen("CharacterCreate");

		this.init();
		this.gameObject.SetActive(true);
		// Runs after init, so the back button state that init sets is recomputed from the hero
		// count.
		this.hideNamePopup();
	}
	
	public void HidePopup()
	{
		this.gameObject.SetActive(false);
	}
	
	protected void Awake()
	{
		SettingsButton.isEnabled = false;

		// Each cell calls back here when its hide animation ends.
		foreach (MainMenuCharacterCreateClassCell cell in ClassCells)
			cell.onHideFinishedEvent = onCellHideAnimationDone;
	}
	
	private void init()
	{
		this.selectedHeroId = PlayerInfo.HeroId.None;
		this.HeroNameText.value = string.Empty;
		this.updateCells();
		this.BackButton.isEnabled = true;
	}
	
	private void showNamePopup()
	{
		Connection.ConnectionManager.Instance.LogEvent("CharacterCreate", "ShowEnterNamePopup", string.Empty, 0);
		
		int depth = this.GetComponent<UIPanel>().depth;
		
		foreach(MainMenuCharacterCreateClassCell cell in ClassCells)
		{
			// The chosen cell sits one depth below this panel and the others two below, so the
			// chosen one draws over the rest.
			cell.GetComponent<UIPanel>().depth = (cell.HeroId == this.selectedHeroId? depth - 1: depth - 2);
			cell.gameObject.SetActive(true);
			cell.ShadeSprite.SetActive(false);
            cell.GetComponent<Animator>().Play("Hide");
		}
		
		NamePopup.SetActive(true);
        NamePopup.GetComponent<Animator>().Play("Show");
		NameInput.isSelected = true;
		CreateHeroButton.SetActive(false);
		this.UpdateBackButton();
	}

    private void UpdateBackButton()
    {
        // Back stays disabled while the name popup is open and also when the player has no heroes
        // yet.
        this.BackButton.isEnabled = !NamePopup.activeSelf && PlayerInfo.Instance != null && PlayerInfo.Instance.Heroes.Count > 0;
    }
	
	private void hideNamePopup()
	{
		NamePopup.SetActive(false);
		
		foreach(MainMenuCharacterCreateClassCell cell in ClassCells)
		{
			cell.gameObject.SetActive(true);
			cell.ShadeSprite.SetActive(false);
            cell.GetComponent<Animator>().Play("Show");
		}
		
		this.UpdateBackButton();
	}
	
	private void updateCells()
	{
		foreach(MainMenuCharacterCreateClassCell cell in ClassCells)
			cell.ShadeSprite.SetActive(this.selectedHeroId != PlayerInfo.HeroId.None && cell.HeroId != this.selectedHeroId);
	}
	
	private void createHero(string heroName)
    {
        Connection.ConnectionManager.Instance.CreateHero(new Connection.CreateHeroContext(heroName, this.selectedHeroId, onCreateHeroDone));
    }
	
	private void closePopup(bool success)
	{
		this.HidePopup();

		if (this.OnPopupClosed != null)
			this.OnPopupClosed(success);
	}
	
	private void CheckHeroName()
	{
		string heroName = this.HeroNameText.value.Trim();
		
		// The server is asked only after the local checks pass. Otherwise the create button is
		// hidden.
		if (this.localCheckHeroName(heroName, false))
            Connection.ConnectionManager.Instance.CheckHeroName(new Connection.CheckHeroNameContext(heroName, onCheckHeroNameDone));
		else
			this.CreateHeroButton.SetActive(false);
	}
	
	/// <summary>
	/// Checks run in order and stop at the first failure, so at most one error popup is shown;
	/// silent suppresses the popup. For example, "ab" fails the length test and the popup reports
	/// the minimum of 3.
	/// </summary>
	private bool localCheckHeroName(string name, bool silent)
	{
		if (name.Length < HeroNameMinLength)
		{
			if (!silent)
                ShowNameErrorPopup(Connection.ErrorCode.HeroNameTooShort, name);

			return false;
		}
		
		if (name.Length > HeroNameMaxLength)
		{
			if (!silent)
                this.ShowNameErrorPopup(Connection.ErrorCode.HeroNameTooLong, name);

			return false;
		}

		if (name.Contains("[") || name.Contains("]"))
        {
            if (!silent)
                this.ShowNameErrorPopup(Connection.ErrorCode.HeroNameInvalid, name);

			return false;
		}
		
		// The comparison is exact and case-sensitive, so a name that differs from an existing
		// hero's only in letter case passes here.
		foreach (HeroStats h in PlayerInfo.Instance.Heroes)
            if (h.HeroName.Equals(name))
            {
                if (!silent)
                    this.ShowNameErrorPopup(Connection.ErrorCode.HeroNameBusy, name);

                return false;
            }
            
		return true;
	}
	
	private void ShowNameErrorPopup(Connection.ErrorCode error, string heroName)
	{
        // Length errors are formatted with the limit and a busy name with the name itself. Any
        // other code shows the generic failure message.
        switch (error)
        {
            case Connection.ErrorCode.HeroNameBusy:
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), string.Format(Localization.LocalizedString("UI_CREATE_HERO_NAME_IS_BUSY"), heroName)));
                break;
            case Connection.ErrorCode.HeroNameTooShort:
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), string.Format(Localization.LocalizedString("UI_CREATE_HERO_NAME_TOO_SHORT"), HeroNameMinLength)));
                break;
            case Connection.ErrorCode.HeroNameTooLong:
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), string.Format(Localization.LocalizedString("UI_CREATE_HERO_NAME_TOO_LONG"), HeroNameMaxLength)));
                break;
            case Connection.ErrorCode.HeroNameInvalid:
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_CREATE_HERO_NAME_INVALID")));
                break;
            default:
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), string.Format(Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"))));
                break;
        }
	}

	public void OnSettingsButtonClick()
	{
		Debug.LogWarning("Not implemented yet!");
	}
	
	public void OnBackButtonClick()
	{
		this.closePopup(false);
	}
	
	public void OnClassSelected(MainMenuCharacterCreateClassCell cell)
	{		
		// None and All are not selectable classes, so cells carrying them are ignored.
		if (cell.HeroId == PlayerInfo.HeroId.None || cell.HeroId == PlayerInfo.HeroId.All)
			return;

		this.selectedHeroId = cell.HeroId;
		this.updateCells();
		
		if (this.selectedHeroId != PlayerInfo.HeroId.None && this.selectedHeroId != PlayerInfo.HeroId.All)
			this.showNamePopup();
	}

	public void OnCancelNameButtonClick()
	{
		this.selectedHeroId = PlayerInfo.HeroId.None;
		this.hideNamePopup();
	}
	
	public void OnCheckNameButtonClick()
	{
		this.CheckHeroName();
	}
	
	public void OnCreateNameButtonClick()
	{
		string heroName = this.HeroNameText.value.Trim();
		
		// The name is checked locally again because the text may have changed since the server
		// check.
		if (this.localCheckHeroName(heroName, false))
			this.createHero(heroName);
	}
	
	public void OnHeroNameSubmit()
	{
		// An empty submission hides the create button without running the checks, so no too-short
		// popup appears.
		if (this.HeroNameText.value.Trim().Length > 0)
		{
			this.CheckHeroName();
		}
		else
			this.CreateHeroButton.SetActive(false);
	}
	
	private void onCheckHeroNameDone(Connection.ConnectionHandlerContext context)
	{
		if (context.Success)
		{
            Debug.Log("Name is OK!");
            this.CreateHeroButton.SetActive(true);
		}
		else
		{
            // The context is cast back to the request so the rejected name can be shown in the
            // message.
            Connection.CheckHeroNameContext request = context as Connection.CheckHeroNameContext;
			Debug.LogError("Check hero name failed, server returned: " + context.ErrorCode);
			this.CreateHeroButton.SetActive(false);

            this.ShowNameErrorPopup(context.ErrorCode, request.HeroName);
		}
	}
	
    private void onCreateHeroDone(Connection.ConnectionHandlerContext context)
    {
        Connection.CreateHeroContext request = context as Connection.CreateHeroContext;

        if (context.Success)
		{
            Connection.ConnectionManager.Instance.LogEvent("CharacterCreate", "CharacterCreated",
                request.HeroId.ToString(), 0);
			this.closePopup(true);
		}
		else
		{
			Debug.LogError("Create hero name failed, server returned: " + context.ErrorCode);

            ShowNameErrorPopup(context.ErrorCode, request.HeroName);
		}
	}
	
	private void onCellHideAnimationDone(MainMenuCharacterCreateClassCell cell)
	{
		// After the hide animation, a cell stays active only if it is the chosen class or if no
		// class is chosen.
		cell.gameObject.SetActive(this.selectedHeroId == PlayerInfo.HeroId.None || cell.HeroId == this.selectedHeroId);
	}
}
