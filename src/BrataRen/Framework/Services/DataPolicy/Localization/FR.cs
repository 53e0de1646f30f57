/*
 * Supplies the French text for the data-policy screens. The constructor fills the inherited
 * phraseMap with one entry for each of the 50 Phrase constants. The Language override returns
 * SupportedLanguage.FR, the value CreateTranslator switches on to build this class. Text carries
 * nested rich-text tags for color, bold and links, plus \n paragraph breaks, so edits have to keep
 * each tag closed in order. Notice_BodyForExistingPlayers contains a {0} placeholder, and no other
 * entry does.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
	/// <summary>
	/// Has the same structure as the other translators; it differs only in the strings and in the
	/// enum value it reports.
	/// </summary>
	public class FR : Translator
	{
		/// <summary>
		/// Builds the map eagerly in the constructor, so the object is complete once new FR()
		/// returns and nothing is loaded later.
		/// </summary>
		public FR()
		{
            // Pairs are added in order through Dictionary.Add, so listing a Phrase key twice
            // throws ArgumentException at construction; otherwise order has no effect on lookups.
            // Here Error_Title, Error_Body and Error_Ok hold the same text as their
            // Connection_Error_* counterparts, as in the German and Spanish files but not the
            // English one. Typographic apostrophes and guillemets are ordinary characters in a C#
            // literal and need no escaping. The double quotes around link IDs do need escaping and
            // are written as \".
            phraseMap = new Dictionary<string, string>
			{
				{ Phrase.Notice_Title, "Avis" },
				{ Phrase.Notice_BodyForNewPlayers, "<color=#91959D>En appuyant sur ACCEPTER, vous acceptez <color=#1078FC><b><link=\"tosLink\">les conditions de service </link></b></color> de Wellezo et reconnaissez que <color=#1078FC><b><link=\"privacyPolicyLink\">la politique de confidentialité </link></b></color> de Wellezo s'applique.</color>" },
				{ Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} fait maintenant partie de la famille de jeux de Wellezo. En appuyant sur ACCEPTER, vous acceptez <color=#1078FC><b><link=\"tosLink\"> les conditions de service </link></b></color>  de Wellezo et reconnaissez que <color=#1078FC><b><link=\"privacyPolicyLink\">la politique de confidentialité </link></b></color> de Wellezo s'applique.</color>" },
				{ Phrase.Notice_Accept, "Accepter" },
				
				{ Phrase.Consent_Title, "Avis de consentement" },
				{ Phrase.Consent_Body, "<color=#91959D>Nous nous soucions de votre droit à la vie privée, et voulons que vous sachiez pourquoi nous recueillons vos données et comment nous les utilisons. Vous pouvez voir et supprimer vos données à partir du menu Paramètres à tout moment.\n\nNous recueillons vos données pour nous aider à assurer la qualité de nos jeux et améliorer l’expérience de tous les utilisateurs. Si nous partageons des données avec des tiers (tels qu’un contrôleur de qualité de publicité ou un annonceur), c'est pour nous assurer que vous receviez du contenu pertinent de qualité. Pour plus d’informations sur les raisons de notre recueil de données, et la manière dont nous utilisons ces dernières, merci de <color=#1078FC><b><link=\"privacyPolicyLink\">cliquer ici.</link></b></color>.\n\nRemarque : votre consentement n’affecte pas le nombre de publicités que vous pourrez voir, uniquement leur contenu.</color>" },
				{ Phrase.Consent_Accept, "Accepter" },
				{ Phrase.Consent_Deny, "Refuser" },
				{ Phrase.Consent_Ok, "Ok" },
				{ Phrase.Consent_On, "Oui" },
				{ Phrase.Consent_Off, "Annuler" },

				{ Phrase.ShowMyData_Title, "Voir mes données" },
				{ Phrase.ShowMyData_Body, "<color=#91959D>Veuillez saisir votre adresse e-mail ci-dessous pour voir vos données. Nous vous enverrons un code pour vérifier que vous êtes bien le propriétaire de cette adresse e-mail.</color>" },
				{ Phrase.ShowMyData_EmailTitle, "E-mail" },
				{ Phrase.ShowMyData_EnterCode, "Entrer le code" },
				{ Phrase.ShowMyData_Submit, "Envoyer" },
				
				{ Phrase.PrivacySettings_TermsOfService, "Conditions générales" },
				{ Phrase.PrivacySettings_PrivacySettings, "Politique de confidentialité" },
				{ Phrase.PrivacySettings_ChangeConsentStatus, "Changer de statut de consentement" },
				{ Phrase.PrivacySettings_DeleteMyData, "Supprimer mes données" },
				{ Phrase.PrivacySettings_ShowMyData, "Voir mes données" },
				
				{ Phrase.DeleteMyData_Title, "Supprimer mes données" },
				{ Phrase.DeleteMyData_Body, "<color=#91959D>Si vous supprimez vos données, vous perdez toute votre progression et ne pourrez pas poursuivre la partie en cours.</color>" },
				{ Phrase.DeleteMyData_ConfirmationBody, "Voulez-vous vraiment supprimer vos données?" },
				{ Phrase.DeleteMyData_Yes, "Oui" },
				{ Phrase.DeleteMyData_Cancel, "Annuler" },
				
				{ Phrase.DeleteMyDataConfirmation_Title, "La suppression de vos données est irréversible." },
				{ Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>Toute votre progression sera perdue et le jeu redémarrera.</color>" },
				{ Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b> Voulez-vous vraiment continuer?</b>" },
				{ Phrase.DeleteMyDataConfirmation_Yes, "Oui" },
				{ Phrase.DeleteMyDataConfirmation_Cancel, "Annuler" },
				
				{ Phrase.DeletedData_Title, "Nous sommes désolés de vous voir nous quitter !" },
				{ Phrase.DeletedData_Body, "<color=#91959D>Votre demande de suppression de données a été placée dans la file d'attente.\n\nPour jouer, relancez l'application.</color>" },
				{ Phrase.DeletedData_Ok, "OK" },
				
				{ Phrase.Success_Title, "Succès" },
				{ Phrase.Success_Body, "<color=#91959D>E-mail vérifié avec succès. Une copie de vos données sera bientôt envoyée à votre adresse e-mail.</color>" },
				{ Phrase.Success_Ok, "OK" },
				
				{ Phrase.Confirmation_Title, "Confirmation" },
				{ Phrase.Confirmation_Body, "<color=#91959D>Veuillez entrer le code de vérification que vous avez reçu dans le champ ci-dessous pour recevoir vos données. Cette opération pourra prendre un certain temps. Pensez à vérifier votre dossier de spam si vous ne les recevez pas. Si vous n'avez pas encore reçu de code, touchez « Demander un nouveau code » et un nouveau code vous sera envoyé à l'adresse e-mail indiquée.</color>" },
				{ Phrase.Confirmation_Code, "Code" },
				{ Phrase.Confirmation_RequestNewCode, "Demander un nouveau code" },
				{ Phrase.Confirmation_Submit, "Envoyer" },

				{ Phrase.Error_Body, "L'action que vous tentez d'effectuer nécessite une connexion internet active. Vérifiez votre connexion et réessayez." },
				{ Phrase.Error_Title, "Erreur de connexion" },
				{ Phrase.Error_Ok, "OK" },
				
				{ Phrase.Connection_Error_Body, "L'action que vous tentez d'effectuer nécessite une connexion internet active. Vérifiez votre connexion et réessayez." },
				{ Phrase.Connection_Error_Title, "Erreur de connexion" },
				{ Phrase.Connection_Error_Ok, "OK" },

				{ Phrase.ShowMyData_EmailMessage, "Merci d'entrer une adresse e-mail valide" },
				{ Phrase.Confirmation_CodeMessage, "Merci d'entrer un code valide" },
			};                
		}

		/// <summary>
		/// Returns SupportedLanguage.FR unconditionally. It has to match the FR case in
		/// CreateTranslator so the enum and the translator it produces stay in step.
		/// </summary>
		public override SupportedLanguage Language { 
			get { 
				return SupportedLanguage.FR;
			}
		}
	}
}
