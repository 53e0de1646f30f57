/*
 * Shared types for the data-policy client: consent states, dialog languages and dialog kinds. The
 * delegates let GDPR API calls report a parsed response together with its raw text.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.DataPolicy
{
	public enum ConsentStatus
	{
		NO_RESPONSE,
		ACCEPT,
		DENY
	}

	public enum SupportedLanguage
	{
		EN,
		DE,
		ES,
		FR,
		IT
	}

	public enum DialogOptions
	{
		CONNECTION_ERROR,
		SKIP_CONSENT,
		CONSENT_STATUS,
		EXISTING_PLAYER_FIRST_TIME_AFTER_ZYNGA,
		SHOW_WITH_ALLOW_DENY,
		CONFIRMATION_EMAIL,
		SHOW_ENTER_EMAIL_ERROR
	}

	public static class GDPRClientServiceConsts
	{
		public delegate void InternalPostStatusSuccessHandler (GGBaseAPIResponse i_response, string i_responseAsText);

		public delegate void InternalPostStatusErrorHandler (GGErrorAPIResponse i_response, string i_responseAsText);

		public delegate void DeleteDataFromDevice ();
	}

	/// <summary>
	/// This class has no members; PostStatusToServer takes it as its parameter type.
	/// </summary>
	public class RequestParameter
	{
	}
}
