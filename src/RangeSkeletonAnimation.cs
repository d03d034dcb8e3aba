/*
 * A Spine controller driven by timers in Update. Both timers add Time.deltaTime each frame: once
 * past 5 seconds, the "head" slot gets the "head3" attachment from the next skin in skins, and
 * once past 2 seconds, Direction flips between Left and Right. Awake only traces the skeleton
 * data's skin count.
 */
using UnityEngine;
using Common;


/// <summary>
/// Spine Skeleton animation controller 
/// </summary>
public class RangeSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    private int indexDirection;
    private float timeForIdle;
    private float timeForSkin;
    private int skinIndex = 0;

    private string[] skins = new string[] { "green_flip", "orange_flip" };


    /// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
        
        Trace(Skeleton.skeletonDataAsset.GetAnimationStateData().SkeletonData.Skins.Count.ToString());
	}

    protected void Update()
    {
        timeForSkin += Time.deltaTime;
        timeForIdle += Time.deltaTime;

        if (timeForSkin > 5)
        {
            Trace("Change skin!");
            timeForSkin = 0;
         
            ChangeHeadSkin();   

            // The increment runs before the modulo, so skinIndex cycles 0, 1, 0 and picks the two
            // skins in turn.
            skinIndex = ++skinIndex%2;
        }

        if (timeForIdle > 2)
        {
            Trace("Change idle!");
            timeForIdle = 0;
            Direction = indexDirection == 0 ? CharacterDirection.Left : CharacterDirection.Right;
            indexDirection = ++indexDirection%2;
        }
    }

    private void ChangeHeadSkin()
    {
        var skeletonData = Skeleton.skeletonDataAsset.GetAnimationStateData().SkeletonData;

        var skin = skeletonData.FindSkin(skins[skinIndex]);
        var slotId = skeletonData.FindSlotIndex("head");
        var attachment = skin.GetAttachment(slotId, "head3");
        // The attachment is set directly on the live skeleton's slot, so only the head changes and
        // the rest of the skin stays as it was.
        Skeleton.skeleton.slots[slotId].Attachment = attachment;

    }
}
