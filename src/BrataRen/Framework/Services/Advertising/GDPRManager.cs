namespace BrataRen.Framework.Services.Advertising
{
    //
    //  Passes the player's GDPR consent answer on to the ad SDK.
    //
    public class GDPRManager
    {
        public void GrantConsent()
        {
            MoPub.GrantConsent();
        }

        public void RevokeConsent()
        {
            MoPub.RevokeConsent();
        }
    }
}
