/*
 * Lists the ad event kinds and the data sent with them, which is only the id of the ad unit
 * concerned.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public enum AdEvent
    {
        BANNER_SHOWN,
        BANNER_FAILED,
        BANNER_CLICKED,
        INTERSTITIAL_SHOWN,
        INTERSTITIAL_DISMISSED
    }

    public class AdEventData
    {
        public readonly string adUnitId;

        public AdEventData(string i_adUnitId)
        {
            adUnitId = i_adUnitId;
        }
    }
}
