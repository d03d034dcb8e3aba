/*
 * Component that only holds GRAudioClip references for mission results, the start sequence,
 * popups, item actions, upgrade animation outcomes and music; it has no behaviour of its own.
 */
using Common.States;

public class UISoundList : MonoBehaviourExt
{
    public GRAudioClip MissionWin;
    public GRAudioClip MissionLose;
    public GRAudioClip StartSequence1;
    public GRAudioClip StartSequence2;
    public GRAudioClip StartSequence3;
    public GRAudioClip LevelUpPopup;
    public GRAudioClip OpenPopup;
    public GRAudioClip ItemSelect;
    public GRAudioClip ItemEquip;
    public GRAudioClip ItemDrop;
    public GRAudioClip UpgradeItemAnimaionWork;
    public GRAudioClip UpgradeItemAnimaionSuccess;
    public GRAudioClip UpgradeItemAnimaionFailed;
    public GRAudioClip MusicList;
}
