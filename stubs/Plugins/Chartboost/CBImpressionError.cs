// Stand-in for the Chartboost SDK: CBImpressionError, why an ad did not load.
namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        /// <summary>The only reason this stand-in gives: there is no ad service on this machine.</summary>
        NoAdFound
    }
}
