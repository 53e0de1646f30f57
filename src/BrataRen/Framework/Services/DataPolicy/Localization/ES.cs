/*
 * Supplies the Spanish text for the data-policy screens. The constructor fills the inherited
 * phraseMap with one string for each of the 50 Phrase keys, and the Language override reports
 * SupportedLanguage.ES. CreateTranslator maps the ES enum value to a new instance of this class,
 * so that value and this override have to stay paired. Values are rich-text markup with nested
 * color, bold and link tags and \n paragraph breaks, not plain strings, so an edit that drops a
 * closing tag changes how the rest of that entry renders.
 */
using BrataRen.Framework.Services.DataPolicy.Localization;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.Localization {

	/// <summary>
	/// Adds no members beyond the constructor and the Language override. Lookups run against the
	/// phraseMap it inherits.
	/// </summary>
	public class ES : Translator{

		/// <summary>
		/// Runs on every CreateTranslator call for ES and builds a new dictionary each time, so
		/// instances share no state.
		/// </summary>
		public ES(){

            // Each pair becomes a Dictionary Add call, so a repeated key throws ArgumentException
            // while the constructor runs. Notice_BodyForExistingPlayers is the only entry with a
            // {0} placeholder for composite formatting. Consent_Ok, DeletedData_Ok, Success_Ok,
            // Error_Ok and Connection_Error_Ok hold the same word, and Error_* repeats the
            // Connection_Error_* wording. Because these are separate keys rather than shared
            // values, each one needs its own edit. The link IDs tosLink and privacyPolicyLink stay
            // untranslated; only the text between the link tags is Spanish.
            phraseMap = new Dictionary<string, string> {
				{ Phrase.Notice_Title, "Aviso" },
				{ Phrase.Notice_BodyForNewPlayers, "<color=#91959D>Al pulsar ACEPTAR confirma que está de acuerdo con <color=#1078FC><b><link=\"tosLink\"> las condiciones del servicio </link></b></color>de Wellezo y reconoce la aplicación de <color=#1078FC><b><link=\"privacyPolicyLink\"> la política de privacidad </link></b></color> de Wellezo.</color>" },
				{ Phrase.Notice_BodyForExistingPlayers, "<color=#91959D>{0} ahora forma parte de la familia de juegos de Wellezo. Al pulsar ACEPTAR confirma que está de acuerdo con <color=#1078FC><b><link=\"tosLink\"> las condiciones del servicio </link></b></color>de Wellezo y reconoce la aplicación de <color=#1078FC><b><link=\"privacyPolicyLink\"> la política de privacidad</link></b></color> de Wellezo.</color>" },
				{ Phrase.Notice_Accept, "Aceptar" },

				{ Phrase.Consent_Title, "Aviso de consentimiento" },
                { Phrase.Consent_Body, "<color=#91959D>Nos tomamos muy en serio tu derecho a la privacidad y queremos que sepas por qué estamos recopilando tus datos y cómo los usamos. Puedes ver y borrar tus datos desde el menú de ajustes en cualquier momento.\n\nRecopilamos tus datos para ayudar a garantizar la calidad de nuestros títulos y mejorar la experiencia de juego de todos los usuarios. Los datos que se comparten con terceros (como un controlador de la calidad de los anuncios o un anunciante) se emplean para asegurarnos de que recibes un contenido de alta calidad que te resulte relevante. Para obtener más información sobre el motivo por el que recopilamos tus datos y cómo los usamos, <color=#1078FC><b><link=\"privacyPolicyLink\">toca aquí.</link></b></color>\n\n.Aviso: El consentimiento no afectará al número de anuncios que verás, sino solo a su contenido.</color>" },
				{ Phrase.Consent_Accept, "Aceptar" },
				{ Phrase.Consent_Deny, "Rechazar" },
				{ Phrase.Consent_Ok, "ACEPTAR" },
				{ Phrase.Consent_On, "Sí" },
				{ Phrase.Consent_Off, "Cancelar" },

				{ Phrase.ShowMyData_Title, "Mostrar mis datos" },
				{ Phrase.ShowMyData_Body, "<color=#91959D>Introduce tu dirección de correo electrónico a continuación para ver tus datos. Te enviaremos un código para verificar que tu correo electrónico es correcto.</color>" },
				{ Phrase.ShowMyData_EmailTitle, "Correo electrónico" },
				{ Phrase.ShowMyData_EnterCode, "Introducir código" },
				{ Phrase.ShowMyData_Submit, "Enviar" },
				
				{ Phrase.PrivacySettings_TermsOfService, "Condiciones del servicio" },
				{ Phrase.PrivacySettings_PrivacySettings, "Política de privacidad" },
				{ Phrase.PrivacySettings_ChangeConsentStatus, "Cambiar estado del consentimiento" },
				{ Phrase.PrivacySettings_DeleteMyData, "Borrar mis datos" },
				{ Phrase.PrivacySettings_ShowMyData, "Mostrar mis datos" },
				
				{ Phrase.DeleteMyData_Title, "Borrar mis datos" },
				{ Phrase.DeleteMyData_Body, "<color=#91959D>Si borras tus datos, perderás todo el progreso y no podrás continuar con tu partida actual.</color>" },
				{ Phrase.DeleteMyData_ConfirmationBody, "¿Seguro que quieres borrar tus datos?" },
				{ Phrase.DeleteMyData_Yes, "Sí" },
				{ Phrase.DeleteMyData_Cancel, "Cancelar" },

				{ Phrase.DeleteMyDataConfirmation_Title, "La eliminación de tus datos es irreversible." },
				{ Phrase.DeleteMyDataConfirmation_Body, "<color=#91959D>Perderás todo tu progreso y el juego se reiniciará.</color>" },
				{ Phrase.DeleteMyDataConfirmation_ConfirmationBody, "<b>¿Quieres continuar?</b>" },
				{ Phrase.DeleteMyDataConfirmation_Yes, "Sí" },
				{ Phrase.DeleteMyDataConfirmation_Cancel, "Cancelar" },
				
				{ Phrase.DeletedData_Title, "¡Lamentamos que te vayas!" },
				{ Phrase.DeletedData_Body, "<color=#91959D>Hemos puesto tu solicitud de eliminación de datos a la cola.\n\nSi quieres volver a jugar, vuelve a iniciar la aplicación.</color>" },
				{ Phrase.DeletedData_Ok, "ACEPTAR" },
				
				{ Phrase.Success_Title, "éxito" },
				{ Phrase.Success_Body, "<color=#91959D>Se ha verificado el correo electrónico. Pronto te enviaremos una copia de tus datos al correo electrónico.</color>" },
				{ Phrase.Success_Ok, "ACEPTAR" },
				
				{ Phrase.Confirmation_Title, "Confirmación" },
				{ Phrase.Confirmation_Body, "<color=#91959D>Introduzca el código de verificación que ha recibido en el campo a continuación para recibir sus datos. Esto puede tardar un tiempo; asegúrese de revisar su carpeta de correo no deseado si no lo recibe.\n\nSi aún no ha recibido un código, toque Solicitar nuevo código y se enviará uno nuevo al correo electrónico proporcionado.</color>" },
				{ Phrase.Confirmation_Code, "Código" },
				{ Phrase.Confirmation_RequestNewCode, "Solicitar código nuevo" },
				{ Phrase.Confirmation_Submit, "Enviar" },

				{ Phrase.Error_Body, "La acción que intentas llevar a cabo requiere una conexión a Internet activa. Comprueba tu conexión y vuelve a intentarlo." },
                { Phrase.Error_Title, "Error de conexión" },
				{ Phrase.Error_Ok, "ACEPTAR" },
				
				{ Phrase.Connection_Error_Body, "La acción que intentas llevar a cabo requiere una conexión a Internet activa. Comprueba tu conexión y vuelve a intentarlo." },
                { Phrase.Connection_Error_Title, "Error de conexión" },
				{ Phrase.Connection_Error_Ok, "ACEPTAR" },

				{ Phrase.ShowMyData_EmailMessage, "Introduce un correo electrónico válido." },

				{ Phrase.Confirmation_CodeMessage, "Introduce un código válido." },
			};
		}

		/// <summary>
		/// Hard-coded to SupportedLanguage.ES. Changing it without changing the ES case in
		/// CreateTranslator would make a translator built for ES report a different language.
		/// </summary>
		public override SupportedLanguage Language {
			get { 
				return SupportedLanguage.ES;
			}
		}
	}
}
