/*
 * Defines the string keys that every translator's phraseMap is indexed by, grouped by data-policy
 * screen: notice, consent, show-my-data, privacy settings, data deletion, success, confirmation
 * and two error dialogs. Each constant's value equals its own name, so a key seen in data or logs
 * reads the same as in code.
 */
namespace BrataRen.Framework.Services.DataPolicy.Localization
{
	/// <summary>
	/// Holds only const fields. Const values are copied into calling code at compile time, so
	/// changing a value requires recompiling every assembly that uses it.
	/// </summary>
	public class Phrase
	{
		/// <summary>
		/// All 50 values must stay distinct, since the translators use them as dictionary keys and
		/// a collision would throw ArgumentException when any translator is constructed.
		/// </summary>
		public const string Notice_Title = "Notice_Title";
		public const string Notice_BodyForNewPlayers = "Notice_BodyForNewPlayers";
		public const string Notice_BodyForExistingPlayers = "Notice_BodyForExistingPlayers";
		public const string Notice_Accept = "Notice_Accept";

		public const string Consent_Title = "Consent_Title";
		public const string Consent_Body = "Consent_Body";
		public const string Consent_Accept = "Consent_Accept";
		public const string Consent_Deny = "Consent_Deny";
		public const string Consent_Ok = "Consent_Ok";
		public const string Consent_On = "Consent_On";
		public const string Consent_Off = "Consent_Off";

		public const string ShowMyData_Title = "ShowMyData_Title";
		public const string ShowMyData_Body = "ShowMyData_Body";
		public const string ShowMyData_EmailTitle = "ShowMyData_EmailTitle";
		public const string ShowMyData_EnterCode = "ShowMyData_EnterCode";
		public const string ShowMyData_Submit = "ShowMyData_Submit";

		/// <summary>
		/// Validation message for an invalid e-mail entry on the show-my-data screen. It is kept
		/// apart from that screen's group, but each translator still supplies it.
		/// </summary>
		public const string ShowMyData_EmailMessage = "ShowMyData_EmailMessage";

		public const string PrivacySettings_TermsOfService = "PrivacySettings_TermsOfService";
		public const string PrivacySettings_PrivacySettings = "PrivacySettings_PrivacySettings";
		public const string PrivacySettings_DeleteMyData = "PrivacySettings_DeleteMyData";
		public const string PrivacySettings_ShowMyData = "PrivacySettings_ShowMyData";
		public const string PrivacySettings_ChangeConsentStatus = "PrivacySettings_ChangeConsentStatus";

		public const string DeleteMyData_Title = "DeleteMyData_Title";
		public const string DeleteMyData_Body = "DeleteMyData_Body";
		public const string DeleteMyData_ConfirmationBody	= "DeleteMyData_ConfirmationBody";
		public const string DeleteMyData_Yes = "DeleteMyData_Yes";
		public const string DeleteMyData_Cancel = "DeleteMyData_Cancel";

		public const string DeleteMyDataConfirmation_Title = "DeleteMyDataConfirmation_Title";
		public const string DeleteMyDataConfirmation_Body = "DeleteMyDataConfirmation_Body";
		public const string DeleteMyDataConfirmation_ConfirmationBody = "DeleteMyDataConfirmation_ConfirmationBody";
		public const string DeleteMyDataConfirmation_Yes = "DeleteMyDataConfirmation_Yes";
		public const string DeleteMyDataConfirmation_Cancel = "DeleteMyDataConfirmation_Cancel";


		public const string DeletedData_Title = "DeletedData_Title";
		public const string DeletedData_Body = "DeletedData_Body";
		public const string DeletedData_Ok = "DeletedData_Ok";

		public const string Success_Title = "Success_Title";
		public const string Success_Body = "Success_Body";
		public const string Success_Ok = "Success_Ok";

		public const string Confirmation_Title = "Confirmation_Title";
		public const string Confirmation_Body = "Confirmation_Body";
		public const string Confirmation_Code = "Confirmation_Code";
		public const string Confirmation_RequestNewCode = "Confirmation_RequestNewCode";
		public const string Confirmation_Submit = "Confirmation_Submit";

		/// <summary>
		/// Companion to ShowMyData_EmailMessage, used for the verification code field. The Error_*
		/// trio that follows is a separate dialog from Connection_Error_*, though three of the four
		/// translators give both the same wording.
		/// </summary>
		public const string Confirmation_CodeMessage = "Confirmation_CodeMessage";
		public const string Error_Title = "Error_Title";
		public const string Error_Body = "Error_Body";
		public const string Error_Ok = "Error_Ok";

		public const string Connection_Error_Title = "Connection_Error_Title";
		public const string Connection_Error_Body = "Connection_Error_Body";
		public const string Connection_Error_Ok = "Connection_Error_Ok";
	}
}
