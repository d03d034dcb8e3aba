/*
 * Status bar handling choices, implicitly numbered with Ignore as zero.
 */
namespace ChartboostSDK {
	public enum CBStatusBarBehavior {
		Ignore,
		RespectButtons,
		Respect
	}
}
