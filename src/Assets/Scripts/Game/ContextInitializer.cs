using BrataRen.Framework.Context;

namespace Assets.Scripts.Game
{
    //
    //  Puts the services' configuration into the Context before they start.
    //
    public static class ContextInitializer
    {
        // Shared with the GDPR API: it signs its responses and checks our request headers with it.
        public const string GDPR_HASH_SECRET_CODE = "bp-gdpr-7f3c9a2e51d4";

        public static void Initialize()
        {
            Context context = Context.GetInstance();
            context.SetData("GDPRClientService", "HashSecretCode", GDPR_HASH_SECRET_CODE);
            context.SetData("GDPRClientService", "RollbackTimeScaleValue", 1f);
            context.SetData("GDPRClientService", "GDPRSkipConsentApproval", false);
        }
    }
}
