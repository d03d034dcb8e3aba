namespace Tutorial
{
    /// <summary>
    /// What a FadeOutMask uncovers in the tutorial overlay; FadeOutScreen.SwitchMask shows every
    /// registered mask of the given type.
    /// </summary>
    public enum Mask
    {
        Hero,
        HeroLifeBar,
        MoveArea,
        MovePoint,
        RoomArrow,
        AttackButton,
        Special1Button,
        Special2Button,
        Special3Button,
        PotionGameplaySlot,
        AutoBattleButton,
        Options,
        FirstMissionButton,
        FightButton,
        SurvivalMission,
        QuestButton,
        TrainerButton,
        TrainerWindowBackButton,
        MainMenuPanelBackButton,
        InventoryButton,
        InventoryFirstSlot,
        InventoryHeroArmSlot,
        InventoryHeroStat,
        InventoryItemStat,
        InventoryEquipButton,
        ItemInfoPopup,
        BlacksmithButton,
        UpgradeItemTableSlot,
    }
}
