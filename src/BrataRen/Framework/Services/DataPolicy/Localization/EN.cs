/*
 * Supplies the English text for the data-policy screens by filling the inherited phraseMap with
 * one entry per Phrase constant and reporting SupportedLanguage.EN through the Language override.
 * CreateTranslator returns a new instance of this class for the EN value. Entries are ordered
 * differently from the other language files, with each validation message placed beside its
 * screen. The order of a dictionary initializer has no effect on lookups.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
	/// <summary>
	/// Only the text differs from the other translators; the keys and the override pattern are the
	/// same. A new Phrase key added here would also need an entry in DE, ES and FR for those maps
	/// to stay complete.
	/// </summary>
	public class EN : Translator
	{
		/// <summary>
		/// Assigns the map inside the constructor, so phraseMap is populated before any member of
		/// the instance can be used. Every instance builds its own dictionary.
		/// </summary>
		public EN()
		{	
			// Duplicated keys would make the initializer's Add calls throw ArgumentException
			// during construction. Unlike the other three languages, Error_Title and Error_Body
			// here describe a general failure, while the Connection_Error_* pair names the missing
			// connection, so the two pairs read differently. Notice_BodyForExistingPlayers alone
			// carries a {0} placeholder; the rest can be shown as they are. Rich-text tags nest:
			// an outer color tag wraps the whole body, and inner color, bold and link tags wrap
			// each clickable phrase. Each opening tag therefore needs its matching closing tag in
			// the same order.
			phraseMap = new Dictionary<string, string>
			{
				{ Phrase.Notice_Title, "Notice" },
				{ Phrase.Notice_BodyForNewPlayers, "<color=#91959D>By tapping ACCEPT you agree to Wellezo's <color=#1078FC><b><link=\"tosLink\">Terms of Service</link></b></color> and acknowledge Wellezo's <color=#1078FC><b><link=\"privacyPolicyLink\">Privacy Policy</link></b></color> applies.</color>" },
				{ Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} is now part of the Wellezo family of games. By tapping ACCEPT you agree to Wellezo's <color=#1078FC><b><link=\"tosLink\">Terms of Service</link></b></color> and acknowledge Wellezo's <color=#1078FC><b><link=\"privacyPolicyLink\">Privacy Policy</link></b></color> applies.</color>" },
				{ Phrase.Notice_Accept, "ACCEPT" },
				
				{ Phrase.Consent_Title, "Consent Notice" },
				{ Phrase.Consent_Body, "<color=#91959D>We care deeply about your right to privacy and want you to know why we are collecting your data and how to use it. You can view and delete your data from Settings menu at any time.\n We collect your data to help ensure the quality of your titles and improve the game play experience of all users. Any data shared with a 3rd party (such as an ad quality controller or an advertiser) is to ensure you receive high quality content that is relevant to you. For more information on why we collect your data, and how to use it, please tap <color=#1078FC><b><link=\"privacyPolicyLink\">here</link></b></color>.\n Note: Consent does not affect the number of advertisements you will see, only content. </color>" },
				{ Phrase.Consent_Accept, "ACCEPT" },
				{ Phrase.Consent_Deny, "DENY" },
				{ Phrase.Consent_Ok, "Ok" },
				{ Phrase.Consent_On, "ON" },
				{ Phrase.Consent_Off, "OFF" },

				{ Phrase.ShowMyData_Title, "Show My Data" },
				{ Phrase.ShowMyData_Body, "<color=#91959D>Please enter your email address below to view your data. We will send you a code to verify your email is correct. This may take a while - please make sure to check your spam folder if you do not receive it. </color>" },
				{ Phrase.ShowMyData_EmailTitle, "Email" },
				{ Phrase.ShowMyData_EnterCode, "ENTER CODE" },
				{ Phrase.ShowMyData_Submit, "SUBMIT" },
				{ Phrase.ShowMyData_EmailMessage, "Please enter a valid e-mail" },

				{ Phrase.PrivacySettings_TermsOfService, "TERMS OF SERVICE" },
				{ Phrase.PrivacySettings_PrivacySettings, "PRIVACY POLICY" },
				{ Phrase.PrivacySettings_ChangeConsentStatus, "CHANGE CONSENT STATUS" },
				{ Phrase.PrivacySettings_DeleteMyData, "DELETE MY DATA" },
				{ Phrase.PrivacySettings_ShowMyData, "SHOW MY DATA" },
				
				{ Phrase.DeleteMyData_Title, "Delete My Data" },
				{ Phrase.DeleteMyData_Body, "<color=#91959D>If you delete your data you will lose all progress and be unable to continue your current game.</color>" },
				{ Phrase.DeleteMyData_ConfirmationBody, "Are you sure you want to delete your data?" },
				{ Phrase.DeleteMyData_Yes, "YES" },
				{ Phrase.DeleteMyData_Cancel, "CANCEL" },	
				
				{ Phrase.DeleteMyDataConfirmation_Title, "Deleting your data is irreversible." },
				{ Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>You will lose all of your progress.</color>" },
				{ Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>Are you sure?</b>" },
				{ Phrase.DeleteMyDataConfirmation_Yes, "YES" },
				{ Phrase.DeleteMyDataConfirmation_Cancel, "CANCEL" },
				
				{ Phrase.DeletedData_Title, "We are sorry to see you go" },
				{ Phrase.DeletedData_Body, "<color=#91959D>Your data deletion request has been put in the queue.\n If you want to play again, please re-launch the application.</color>" },
				{ Phrase.DeletedData_Ok, "OK" },
				
				{ Phrase.Success_Title, "Success" },
				{ Phrase.Success_Body, "<color=#91959D>Email successfully verified. A copy of your data will be sent to your email address soon.</color>" },
				{ Phrase.Success_Ok, "OK" },
				
				{ Phrase.Confirmation_Title, "Confirmation" },
				{ Phrase.Confirmation_Body, "<color=#91959D>Please enter your verification code you have received into field below to receive your data. This may take a while - please make sure to check your spam folder if you do not receive it. If you have not yet received a code, tap Request New Code and a new one will be sent to the email provided.</color>" },
				{ Phrase.Confirmation_Code, "Code" },
				{ Phrase.Confirmation_RequestNewCode, "REQUEST NEW CODE" },
				{ Phrase.Confirmation_Submit, "SUBMIT" },
				{ Phrase.Confirmation_CodeMessage, "Please enter a valid code" },

				{ Phrase.Error_Title, "Something went wrong" },
				{ Phrase.Error_Body, "We couldn't handle your request. Please check your connection and try again." },
				{ Phrase.Error_Ok, "OK" },
				
				{ Phrase.Connection_Error_Title, "Connection Error" },
				{ Phrase.Connection_Error_Body, "The action you are trying to perform requires an active internet connection. Please check your connection and try again." },
				{ Phrase.Connection_Error_Ok, "OK" },
			};                
		}

		/// <summary>
		/// Fixed to SupportedLanguage.EN, matching the EN case in CreateTranslator, so
		/// SupportedLanguage.EN.CreateTranslator().Language gives EN back.
		/// </summary>
		public override SupportedLanguage Language {
			get { 
				return SupportedLanguage.EN;
			}
		}
	}
}
