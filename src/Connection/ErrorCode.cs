namespace Connection
{
	/// <summary>
	/// Result of a connection request, set in ConnectionHandlerContext.ErrorCode. None and Success
	/// are other names for NoError: handlers compare against any of the three.
	/// </summary>
	public enum ErrorCode
	{
		NoError = 0,
		None = NoError,
		Success = NoError,

		// Connection and server state
		ConnectionError,
		InternalError,
		SessionExpired,
		ClientNotSync,
		ValidationFailed,
		AlreadyInProgress,

		// Login and registration
		LoginFailedNeedAuth,
		LoginEmailFailed,
		RegisterFailedUserExists,
		FacebookLoginFailed,

		// Hero names
		HeroNameBusy,
		HeroNameTooShort,
		HeroNameTooLong,
		HeroNameInvalid,

		// Requests
		UnknownId,
		GameNotFound,
		NotEnoughGold,
		NotEnoughCrystals,
		NotEnoughEnergy,
		NotEnoughSurvivalTokens,
		NotEnoughResources,
		NotEnoughLevel,
		CantBuyItem,
		CantSellItem,
		CantEquipItem,
		CantUpgradeItem,
		CantUpgradeTalant,

		// Friends
		NotEnoughFriendSlots,
		HeroHasTooManyInvitions,
	}
}
