/*
 * Supplies the German text for the data-policy screens. The constructor fills a string-to-string
 * map keyed by the Phrase constants, and the Language override reports which SupportedLanguage the
 * object stands for. SupportedLanguagePrototype.CreateTranslator builds this class for
 * SupportedLanguage.DE, and the override returns that same value, so a translator made from the
 * enum reports the enum it came from. Most values embed rich-text color, bold and link tags, with
 * \n escapes for paragraph breaks, so the values are markup rather than plain strings. The
 * English, Spanish and French classes fill the same 50 keys in the same way.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// Declares no fields of its own. Everything it serves comes from the phraseMap assigned in the
    /// constructor, a member it takes over from Translator.
    /// </summary>
    public class DE : Translator
	{
		/// <summary>
		/// Builds the whole map eagerly, so each new DE instance allocates a fresh dictionary of
		/// all 50 entries. CreateTranslator calls this constructor once for each DE request, so
		/// instances share nothing.
		/// </summary>
		public DE()
		{
			// The collection initializer calls Add for each pair, so listing a Phrase key twice
			// would throw ArgumentException while the object is constructed, not later when the
			// text is looked up. Keys use the Phrase constants rather than literals, so the
			// compiler checks their spelling. Notice_BodyForExistingPlayers is the only entry with
			// a {0} composite-format placeholder, so it needs a value supplied through formatting
			// before display. The link IDs tosLink and privacyPolicyLink are spelled the same in
			// every language, and only the visible link text is translated. Here the Error_* and
			// Connection_Error_* entries carry identical wording.
			phraseMap = new Dictionary<string, string>
			{
				{ Phrase.Notice_Title, "Hinweis" },
				{ Phrase.Notice_BodyForNewPlayers, "<color=#91959D>Indem Sie AKZEPTIEREN antippen, stimmen Sie Zyngas allgemeinen <color=#1078FC><b><link=\"tosLink\">Nutzungsbedingungen</link></b></color> zu und erkennen an, dass Zyngas <color=#1078FC><b><link=\"privacyPolicyLink\">Datenschutzrichtlinie </link></b></color>gilt.</color>" },
				{ Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} ist nunmehr Teil der Wellezo-Spielefamilie. Indem Sie AKZEPTIEREN antippen, stimmen Sie Zyngas <color=#1078FC><b><link=\"tosLink\"> Nutzungsbedingungen </link></b></color>zu und erkennen an, dass Zyngas <color=#1078FC><b><link=\"privacyPolicyLink\">Datenschutzrichtlinie </link></b></color>gilt.</color>" },
				{ Phrase.Notice_Accept, "Annehmen" },
				
				{ Phrase.Consent_Title, "Einwilligungshinweis" },
				{ Phrase.Consent_Body, "<color=#91959D>Uns ist dein Recht auf Datenschutz sehr wichtig, und wollen, dass du weißt, warum wir deine Daten sammeln und wie wir sie verwenden. Du kannst alle deine Daten ansehen und löschen, indem du jederzeit auf sie im Einstellungenmenü zugreifst.\n\nWir sammeln deine Daten, um die Qualität unserer Spiele zu verbessern und die Spielerfahrung für alle Nutzer zu verbessern. Die Daten, die wir mit Dritten teilen (z.B. Werbeträger) stellen sicher, dass du hochqualitative Inhalte siehst, die für dich relevant sind. Für weitere Information darüber, warum wir deine Daten sammeln, und wie wir sie benutzen, tippe  <color=#1078FC><b><link=\"privacyPolicyLink\">hier.</link></b></color>\n\nHinweis: Deine Einwilligung ändert nicht, wie viele Werbungen du siehst, sondern nur die Inhalte der Werbungen.</color>" },
				{ Phrase.Consent_Accept, "Annehmen" },
				{ Phrase.Consent_Deny, "Ablehnen" },
				{ Phrase.Consent_Ok, "Ok" },
				{ Phrase.Consent_On, "Ja" },
				{ Phrase.Consent_Off, "Abbrechen" },

				{ Phrase.ShowMyData_Title, "Meine Daten zeigen" },
				{ Phrase.ShowMyData_Body, "<color=#91959D>Bitte gib deine e-Mailadresse ein, um deine Daten einzusehen. Wir schicken dir dann einen Code, mit dem du deine e-Mail verifizieren kannst.</color>" },
				{ Phrase.ShowMyData_EmailTitle, "e-Mail" },
				{ Phrase.ShowMyData_EnterCode, "Code eingeben" },
				{ Phrase.ShowMyData_Submit, "Absenden" },
				
				{ Phrase.PrivacySettings_TermsOfService, "Geschäftsbedingungen" },
				{ Phrase.PrivacySettings_PrivacySettings, "Datenschutzrichtlinien" },
				{ Phrase.PrivacySettings_ChangeConsentStatus, "Einwillungsstatus ändern" },
				{ Phrase.PrivacySettings_DeleteMyData, "Meine Daten löschen" },
				{ Phrase.PrivacySettings_ShowMyData, "Meine Daten zeigen" },
				
				{ Phrase.DeleteMyData_Title, "Meine Daten löschen" },
				{ Phrase.DeleteMyData_Body, "<color=#91959D>Wenn du deine Daten löscht, verlierst du deinen Fortschritt und kannst dein aktuelles Spiel nicht fortsetzen.</color>" },
				{ Phrase.DeleteMyData_ConfirmationBody, "Bist du sicher, dass du deine Daten löschen willst?" },
				{ Phrase.DeleteMyData_Yes, "Ja" },
				{ Phrase.DeleteMyData_Cancel, "Abbrechen" },
				
				{ Phrase.DeleteMyDataConfirmation_Title, "Das Löschen deiner Daten kann nicht rückgängig gemacht werden." },
				{ Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>Du verlierst deinen Fortschritt und das Spiel fängt neu an.</color>" },
				{ Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b> Bist du sicher?</b>" },
				{ Phrase.DeleteMyDataConfirmation_Yes, "Ja" },
				{ Phrase.DeleteMyDataConfirmation_Cancel, "Abbrechen" },
				
				{ Phrase.DeletedData_Title, "Es ist schade, dass du gehst!" },
				{ Phrase.DeletedData_Body, "<color=#91959D>Dein Antrag auf die Löschung deiner Daten ist in der Warteschlange.\n\nWenn du wieder spielen willst, starte die App neu.</color>" },
				{ Phrase.DeletedData_Ok, "OK" },
				
				{ Phrase.Success_Title, "Erfolg" },
				{ Phrase.Success_Body, "<color=#91959D>e-Mail erfolgreich verifiziert. Eine Kopie deiner Daten wird bald an deine e-Mailadresse geschickt.</color>" },
				{ Phrase.Success_Ok, "OK" },
				
				{ Phrase.Confirmation_Title, "Bestätigung" },
				{ Phrase.Confirmation_Body, "<color=#91959D>Um Ihre Daten zu erhalten, geben Sie bitte den Verifizierungscode, den Sie bekommen haben, in das untenstehende Feld ein. Dies kann eine Weile dauern. Falls Sie den Code nicht finden, sehen Sie bitte in Ihrem Spam-Ordner nach. Sollten Sie noch keinen Code erhalten haben, tippen Sie auf „Neuen Code anfordern”. Anschließend wird ein neuer Code an die angegebene E-Mail-Adresse geschickt.</color>" },
				{ Phrase.Confirmation_Code, "Code" },
				{ Phrase.Confirmation_RequestNewCode, "Neuen Code anfordern" },
				{ Phrase.Confirmation_Submit, "Absenden" },
				
				{ Phrase.Error_Body, "Für diese Aktion wird eine Internetverbindung benötigt. Bitte prüfe deine Verbindung und versuche es erneut." },
				{ Phrase.Error_Title, "Verbindungsfehler" },
				{ Phrase.Error_Ok, "OK" },
				
				{ Phrase.Connection_Error_Body, "Für diese Aktion wird eine Internetverbindung benötigt. Bitte prüfe deine Verbindung und versuche es erneut." },
				{ Phrase.Connection_Error_Title, "Verbindungsfehler" },
				{ Phrase.Connection_Error_Ok, "OK" },

				{ Phrase.ShowMyData_EmailMessage, "Bitte gib eine gültige e-Mailadresse ein" },

				{ Phrase.Confirmation_CodeMessage, "Bitte gib einen gültigen Code ein" },
			};                
		}

		/// <summary>
		/// Returns a constant rather than reading stored state, so the answer is fixed for the life
		/// of the object. It has to stay SupportedLanguage.DE to agree with the DE case in
		/// CreateTranslator.
		/// </summary>
		public override SupportedLanguage Language { 
			get { 
				return SupportedLanguage.DE;
			}
		}
	}
}
