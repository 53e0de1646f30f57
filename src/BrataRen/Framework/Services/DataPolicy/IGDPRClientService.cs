/*
 * Lets the game query data-policy state such as consent status, region and locales. It also has
 * one setter that overrides a time-scale rollback value.
 */
namespace BrataRen.Framework.Services.DataPolicy
{
	public interface IGDPRClientService
	{
		bool ShowPrivacyPolicySettings ();
		void OverrideRollbackTimeScaleValue (float i_rollbackValue);
		ConsentStatus GetConsentStatus ();
		bool IsEEAUser ();
		bool IsConsentDialogSkippingNeeded ();
		string getOriginalLocale ();
		string getLastLocale ();
		bool getConsentShowedOnce ();
	}
}
