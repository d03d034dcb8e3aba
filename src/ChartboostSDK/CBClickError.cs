/*
 * Click failure kinds, numbered implicitly from UriInvalid at zero.
 */
namespace ChartboostSDK {
	public enum CBClickError {
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	}
}
