/*
 * Supplies the Italian texts for the data-policy dialogs by filling the inherited phraseMap, keyed
 * by Phrase constants, and reports SupportedLanguage.IT through Language. The texts carry
 * rich-text markup: body copy sits inside one colour tag, and linked words nest a second colour,
 * bold and a link tag whose id must stay unchanged for link handling to match. \n marks a line
 * break. Notice_BodyForExistingPlayers is the only text with a {0} slot, which takes one inserted
 * value.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
	/// <summary>
	/// The Italian translator: every Phrase key, with the same link ids and {0} as EN.
	/// </summary>
	public class IT : Translator
	{
		/// <summary>
		/// This constructor runs after the Translator base constructor, so the assignment below
		/// replaces any map the base may have set up. Each instance builds its own fresh
		/// dictionary.
		/// </summary>
		public IT()
		{
			// A collection initializer calls Add for every entry. Two Phrase constants with equal
			// values would therefore throw ArgumentException here, and the translator could not be
			// constructed. Several values repeat under different keys: ACCETTO for both accept
			// buttons, and SÌ for Consent_On and both delete confirmations. Each key still needs
			// its own entry. Quotes around link ids are escaped as \", while apostrophes such as
			// in l'Informativa need no escaping. A key left out of this map is simply absent, and
			// how a missing key is looked up is up to Translator.
			phraseMap = new Dictionary<string, string>
			{
				{ Phrase.Notice_Title, "Avviso" },
				{ Phrase.Notice_BodyForNewPlayers, "<color=#91959D>Toccando ACCETTO accetti i <color=#1078FC><b><link=\"tosLink\">Termini di servizio</link></b></color> di Wellezo e prendi atto che si applica l'<color=#1078FC><b><link=\"privacyPolicyLink\">Informativa sulla privacy</link></b></color> di Wellezo.</color>" },
				{ Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} ora fa parte della famiglia di giochi Wellezo. Toccando ACCETTO accetti i <color=#1078FC><b><link=\"tosLink\">Termini di servizio</link></b></color> di Wellezo e prendi atto che si applica l'<color=#1078FC><b><link=\"privacyPolicyLink\">Informativa sulla privacy</link></b></color> di Wellezo.</color>" },
				{ Phrase.Notice_Accept, "ACCETTO" },

				{ Phrase.Consent_Title, "Richiesta di consenso" },
				{ Phrase.Consent_Body, "<color=#91959D>Teniamo molto al tuo diritto alla privacy e vogliamo che tu sappia perché raccogliamo i tuoi dati e come li usiamo. Puoi visualizzare ed eliminare i tuoi dati in qualsiasi momento dal menu Impostazioni.\n Raccogliamo i tuoi dati per garantire la qualità dei nostri giochi e migliorare l'esperienza di gioco di tutti gli utenti. I dati condivisi con terze parti (come un controllore della qualità degli annunci o un inserzionista) servono a offrirti contenuti di qualità e pertinenti per te. Per saperne di più su perché raccogliamo i tuoi dati e su come li usiamo, tocca <color=#1078FC><b><link=\"privacyPolicyLink\">qui</link></b></color>.\n Nota: il consenso non cambia il numero di annunci che vedrai, solo il loro contenuto.</color>" },
				{ Phrase.Consent_Accept, "ACCETTO" },
				{ Phrase.Consent_Deny, "RIFIUTO" },
				{ Phrase.Consent_Ok, "Ok" },
				{ Phrase.Consent_On, "SÌ" },
				{ Phrase.Consent_Off, "NO" },

				{ Phrase.ShowMyData_Title, "Mostra i miei dati" },
				{ Phrase.ShowMyData_Body, "<color=#91959D>Inserisci qui sotto il tuo indirizzo email per vedere i tuoi dati. Ti invieremo un codice per verificare che l'email sia corretta. Potrebbe volerci un po': se non lo ricevi, controlla la cartella dello spam.</color>" },
				{ Phrase.ShowMyData_EmailTitle, "Email" },
				{ Phrase.ShowMyData_EnterCode, "INSERISCI CODICE" },
				{ Phrase.ShowMyData_Submit, "INVIA" },
				{ Phrase.ShowMyData_EmailMessage, "Inserisci un indirizzo email valido" },

				{ Phrase.PrivacySettings_TermsOfService, "TERMINI DI SERVIZIO" },
				{ Phrase.PrivacySettings_PrivacySettings, "INFORMATIVA SULLA PRIVACY" },
				{ Phrase.PrivacySettings_ChangeConsentStatus, "MODIFICA IL CONSENSO" },
				{ Phrase.PrivacySettings_DeleteMyData, "ELIMINA I MIEI DATI" },
				{ Phrase.PrivacySettings_ShowMyData, "MOSTRA I MIEI DATI" },

				{ Phrase.DeleteMyData_Title, "Elimina i miei dati" },
				{ Phrase.DeleteMyData_Body, "<color=#91959D>Se elimini i tuoi dati perderai tutti i progressi e non potrai continuare la partita in corso.</color>" },
				{ Phrase.DeleteMyData_ConfirmationBody, "Vuoi davvero eliminare i tuoi dati?" },
				{ Phrase.DeleteMyData_Yes, "SÌ" },
				{ Phrase.DeleteMyData_Cancel, "ANNULLA" },

				{ Phrase.DeleteMyDataConfirmation_Title, "L'eliminazione dei dati è irreversibile." },
				{ Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>Perderai tutti i tuoi progressi.</color>" },
				{ Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>Sei sicuro?</b>" },
				{ Phrase.DeleteMyDataConfirmation_Yes, "SÌ" },
				{ Phrase.DeleteMyDataConfirmation_Cancel, "ANNULLA" },

				{ Phrase.DeletedData_Title, "Ci dispiace vederti andare via" },
				{ Phrase.DeletedData_Body, "<color=#91959D>La tua richiesta di eliminazione dei dati è stata messa in coda.\n Se vuoi giocare di nuovo, riavvia l'applicazione.</color>" },
				{ Phrase.DeletedData_Ok, "OK" },

				{ Phrase.Success_Title, "Fatto" },
				{ Phrase.Success_Body, "<color=#91959D>Email verificata. A breve riceverai una copia dei tuoi dati al tuo indirizzo email.</color>" },
				{ Phrase.Success_Ok, "OK" },

				{ Phrase.Confirmation_Title, "Conferma" },
				{ Phrase.Confirmation_Body, "<color=#91959D>Inserisci nel campo qui sotto il codice di verifica che hai ricevuto per ottenere i tuoi dati. Potrebbe volerci un po': se non lo ricevi, controlla la cartella dello spam. Se non hai ancora ricevuto un codice, tocca Richiedi nuovo codice e ne invieremo uno nuovo all'email indicata.</color>" },
				{ Phrase.Confirmation_Code, "Codice" },
				{ Phrase.Confirmation_RequestNewCode, "RICHIEDI NUOVO CODICE" },
				{ Phrase.Confirmation_Submit, "INVIA" },
				{ Phrase.Confirmation_CodeMessage, "Inserisci un codice valido" },

				{ Phrase.Error_Title, "Qualcosa è andato storto" },
				{ Phrase.Error_Body, "Non siamo riusciti a gestire la tua richiesta. Controlla la connessione e riprova." },
				{ Phrase.Error_Ok, "OK" },

				{ Phrase.Connection_Error_Title, "Errore di connessione" },
				{ Phrase.Connection_Error_Body, "L'azione che stai cercando di eseguire richiede una connessione a Internet attiva. Controlla la connessione e riprova." },
				{ Phrase.Connection_Error_Ok, "OK" },
			};
		}

		/// <summary>
		/// This is a constant and does not depend on the contents of phraseMap.
		/// </summary>
		public override SupportedLanguage Language {
			get {
				return SupportedLanguage.IT;
			}
		}
	}
}
