namespace BrataRen.Framework.Services.Advertising
{
    public enum AdDeviceType { MOBILE, TABLET }

    public enum AdType { BANNER, INTERSTITIAL, REWARDED_VIDEO }

    //
    //  One ad unit: the name the game asks for and the MoPub id behind it on one device type.
    //
    public class AdUnitInfo
    {
        public readonly AdDeviceType deviceType;
        public readonly string name;
        public readonly string id;
        public readonly AdType type;

        public AdUnitInfo(AdDeviceType i_deviceType, string i_name, string i_id, AdType i_type)
        {
            deviceType = i_deviceType;
            name = i_name;
            id = i_id;
            type = i_type;
        }
    }

    //
    //  Unit names of the test set: the same names the game passes, so test mode finds its units.
    //
    public static class TestAdConfig
    {
        public const string BANNER = "BANNER";
        public const string INTERSTITIAL = "INTERSTITIAL";
        public const string REWARDED_VID = "REWARDED_VID";
    }
}
