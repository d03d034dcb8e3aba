/*
 * Holds the advertisement reward type for a reward claim, and passes the handler to the base
 * context.
 */
namespace Connection
{
	using static Advertisements;
	public class ClaimUnityAdsRewardContext : ConnectionHandlerContext
	{
		public readonly Advertisements.RewardType RewardType;

		public ClaimUnityAdsRewardContext(RewardType rewardType, System.Action<ConnectionHandlerContext> handler) : base(handler)
		{
			RewardType = rewardType;
		}
	}
}
