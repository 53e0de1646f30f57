/*
 * Sends data-policy requests (terms, consent, personal data, texts, user data) as signed JSON
 * POSTs and routes each outcome to the caller's success or error handler. Every public request
 * method runs the same steps: normalize the platform with GGApiUtils, sign the request fields with
 * createHeaderHash, serialize to UTF-8 JSON, and post to a URL built from getAPIEndpoint plus a
 * fixed path. The completion callback sends transport errors to processErrorAPIResponse. It
 * deserializes other bodies into the endpoint's response type and passes them to
 * processSuccessAPIResponse, which checks the response signature with validateAPIResponse unless
 * told to skip. The HTTP adapter and the shared secret are set once in the constructor and used by
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Context;
using BrataRen.Framework.CoroutineController;
using Newtonsoft.Json;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.Localisation;

namespace BrataRen.Framework.Services.DataPolicy
{
	//
	// BrataRen specific IGDPRClientAPIAdapter implementation
	//
	internal class BrataRenGDPRClientAPIAdapter : IGDPRClientAPIAdapter
	{
		/// <summary>
		/// Created once in the constructor on its own coroutine controller and shared by all
		/// request methods.
		/// </summary>
		private readonly IHttpAdapter httpAdapter;

		/// <summary>
		/// Secret appended to every request signature and used to recompute response signatures. It
		/// is read once from Context; the "as string" cast leaves it null if the entry is missing
		/// or not a string, and StringBuilder.Append then adds nothing for it.
		/// </summary>
		private readonly String sharedS;

		private readonly LogWriter logger = GGLogger.GetLogWriter (typeof(BrataRenGDPRClientAPIAdapter), false);

		/// <summary>
		/// The Context entry "GDPRClientService"/"HashSecretCode" has to be present before
		/// construction, because the secret is never reloaded afterwards.
		/// </summary>
		public BrataRenGDPRClientAPIAdapter ()
		{
			ICoroutineController coCon = new CoroutineContollerImpl ();
			httpAdapter = new HttpAdapterUnityImpl (coCon, 20.0f);

			sharedS = Context.Context.GetInstance ().GetData ("GDPRClientService", "HashSecretCode") as string;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void AcceptToS (AcceptToSRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			// Runs before the header is computed, so whatever it sets on the request is what gets
			// signed and serialized.
			GGApiUtils.FixRequestPlatform (i_request);
			// Argument order is part of the signature: createHeaderHash joins the values with '-'
			// in the order given, so reordering these seven arguments changes the hash.
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			// A null or empty JSON string posts a null body rather than an empty byte array.
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getAcceptToSEndpointURL ();

			// The callback runs when the post completes: any HttpError other than NONE goes to the
			// error path, and everything else is deserialized and checked before the success
			// handler sees it.
			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					AcceptToSResponse response = JsonConvert.DeserializeObject<AcceptToSResponse> (responseAsText);
					// A null deserialization result or a failed signature check ends in the error
					// handler, not the success handler.
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void AcceptConsent (AcceptConsentRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			// Same sequence as AcceptToS; only the request type, endpoint path and response type
			// differ.
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			// Resolves to the "/consent/accept" path under the environment's base endpoint.
			String url = getAcceptConsentEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					AcceptConsentResponse response = JsonConvert.DeserializeObject<AcceptConsentResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void DenyConsent (DenyConsentRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			// Same sign, serialize and post sequence as AcceptToS, using the deny-consent path and
			// DenyConsentResponse.
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getDenyConsentEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					DenyConsentResponse response = JsonConvert.DeserializeObject<DenyConsentResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void ShowPersonalDataRequest (ShowPersonalDataRequestRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			// Same sequence as AcceptToS, posting to "/personal-data/show" and expecting
			// ShowPersonalDataRequestResponse.
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getShowPersonalDataRequestEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					ShowPersonalDataRequestResponse response = JsonConvert.DeserializeObject<ShowPersonalDataRequestResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void VerifyEmailForShowPersonalData (VerifyEmailForShowPersonalDataRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			// Same sequence as AcceptToS, posting to "/personal-data/verify-email".
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getVerifyEmailForShowPersonalDataEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					ShowPersonalDataRequestResponse response = JsonConvert.DeserializeObject<ShowPersonalDataRequestResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void DeletePersonalDataRequest (DeletePersonalDataRequestRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			// Same sequence as AcceptToS, posting to "/personal-data/delete".
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getDeletePersonalDataRequestEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					ShowPersonalDataRequestResponse response = JsonConvert.DeserializeObject<ShowPersonalDataRequestResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void GetTextRequest (GetTextRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			// Copies the signature into the request's Hash field as well. This has to come after
			// the header is computed and before SerializeObject, or the body carries a stale or
			// null hash.
			i_request.Hash = i_request.Header;
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getGetTextEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					GetTextResponse response = JsonConvert.DeserializeObject<GetTextResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void GetLanguageContentRequest (GetLanguageContentRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			// Same Hash copy as GetTextRequest, which GetLanguageContentRequest serializes under
			// "hash".
			i_request.Hash = i_request.Header;
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getGetLanguageContentsEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					GetLanguageContentResponse response = JsonConvert.DeserializeObject<GetLanguageContentResponse> (responseAsText);
					// Passes true to skip signature validation, so a language-content response
					// only has to deserialize to a non-null object to reach the success handler.
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText, true);
				}
			}, false);

			return;
		}


		// [NOTE] Responses are parsed without basic validation!
		public void GetUserData (GetUserDataRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
		{
			GGApiUtils.FixRequestPlatform (i_request);
			i_request.Header = createHeaderHash (i_request.AppID, i_request.AppVersion, i_request.Language, i_request.Platform, i_request.RequestTimestamp.ToString (), i_request.SDKVersion, i_request.UserID);
			String jsonText = JsonConvert.SerializeObject (i_request);
			byte[] bytesToPost = (jsonText != null && !string.IsNullOrEmpty (jsonText)) ? Encoding.UTF8.GetBytes (jsonText) : null;

			String url = getGetUserDataEndpointURL ();

			this.httpAdapter.Post (url, bytesToPost, (responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {
				if (httpError != HttpError.NONE)
				{
					processErrorAPIResponse (i_errorResponseHandler, responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader);
				}
				else
				{
					// [NOTE] Responses are parsed without basic validation and status assumption!
					GetUserDataResponse response = JsonConvert.DeserializeObject<GetUserDataResponse> (responseAsText);
					processSuccessAPIResponse (i_successResponseHandler, i_errorResponseHandler, response, responseAsText);
				}
			}, false);

			return;
		}


		public void PostStatusToServer (String i_url, RequestParameter i_parameters,
			String i_actionPath, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorHandler)
		{
			return;
		}


		/// <summary>
		/// Builds the signature by joining each value with a trailing '-', appending the secret,
		/// taking MD5Tool's hash of that text, and base64-encoding the UTF-8 bytes of the hash
		/// string. For example, values ("app", "1.0") with secret "k" give "app-1.0-k" before
		/// hashing. A null element adds nothing, so ("app", null) gives "app--k".
		/// </summary>
		private String createHeaderHash (params String[] i_params)
		{
			String result = null;

			// Every caller in this class passes seven arguments, so the null result is only
			// reached by a call with no arguments at all.
			if (i_params != null && i_params.Length > 0)
			{
				StringBuilder sb = new StringBuilder ();

				foreach (String s in i_params)
				{
					sb.Append (s).Append ("-");
				}

				// The secret goes last, right after the final '-'; validateAPIResponse relies on
				// CreateValidationString to build the matching layout for responses.
				sb.Append (sharedS);

				String toBeEncrypted = sb.ToString ();

				// Calculate MD5 first, as a recomandation
				String md5Value = MD5Tool.CalculateMD5Hash (toBeEncrypted);

				// OWASP recommends on top of that base64 encoding
				String base64Value = Convert.ToBase64String (Encoding.UTF8.GetBytes (md5Value));
				result = base64Value;
			}

			return result;
		}


		/// <summary>
		/// Chooses the base URL from GGApp.Environment. STAGING and PRODUCTION share one base,
		/// while UNKNWON and any other value yield null. Because C# concatenation treats null as
		/// empty, the path getters then return just the path, for example "/accept".
		/// </summary>
		private static String getAPIEndpoint ()
		{
			String endpoint = null;

			switch (GGApp.Environment)
			{
				#pragma warning disable 618
				case GGEnvironment.UNKNWON:
					endpoint = null;
					break;
				#pragma warning restore 618
				case GGEnvironment.STAGING:
				case GGEnvironment.PRODUCTION:
					endpoint = "https://gdpr-api.example/v2";
					break;
				default:
					endpoint = null;
					break;
			}

			return endpoint;
		}


		/// <summary>
		/// Each getter below appends one fixed path to getAPIEndpoint's base and is used by exactly
		/// one request method, so editing a path affects only that request.
		/// </summary>
		private static String getAcceptToSEndpointURL ()
		{
			return getAPIEndpoint () + "/accept";
		}

		private static String getAcceptConsentEndpointURL ()
		{
			return getAPIEndpoint () + "/consent/accept";
		}

		private static String getDenyConsentEndpointURL ()
		{
			return getAPIEndpoint () + "/consent/deny";
		}

		private static String getShowPersonalDataRequestEndpointURL ()
		{
			return getAPIEndpoint () + "/personal-data/show";
		}

		private static String getVerifyEmailForShowPersonalDataEndpointURL ()
		{
			return getAPIEndpoint () + "/personal-data/verify-email";
		}

		private static String getDeletePersonalDataRequestEndpointURL ()
		{
			return getAPIEndpoint () + "/personal-data/delete";
		}

		private static String getGetTextEndpointURL ()
		{
			return getAPIEndpoint () + "/get-text";
		}

		private static String getGetLanguageContentsEndpointURL ()
		{
			return getAPIEndpoint () + "/get-language-content";
		}

		private static String getGetUserDataEndpointURL ()
		{
			return getAPIEndpoint () + "/get-user-data";
		}


		/// <summary>
		/// Returns true only if every step passes: the response is non-null, its own Validate
		/// succeeds, and its Header is non-empty. The string from CreateValidationString with the
		/// secret is then hashed exactly as createHeaderHash does (MD5, then base64 of its UTF-8
		/// text). The result must equal Header exactly under ordinal string equality.
		/// </summary>
		private bool validateAPIResponse (GGBaseAPIResponse i_successResponse, String i_sharedS)
		{
			bool result = false;

			if (i_successResponse != null && i_successResponse.Validate () && !string.IsNullOrEmpty (i_successResponse.Header))
			{
				String toBeHashed = i_successResponse.CreateValidationString (i_sharedS);

				// An empty validation string fails the check instead of hashing empty input.
				if (!string.IsNullOrEmpty (toBeHashed))
				{
					// Calculate MD5 first, as a recomandation
					String md5Value = MD5Tool.CalculateMD5Hash (toBeHashed);

					// OWASP recommends on top of that base64 encoding
					String base64Value = Convert.ToBase64String (Encoding.UTF8.GetBytes (md5Value));

					if (base64Value == i_successResponse.Header)
					{
						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Tries to parse a structured error from the text, HTTP error and payload. If that yields
		/// null, it falls back to a generic parse error, so the error handler is called with the
		/// raw text on both branches.
		/// </summary>
		private static void processErrorAPIResponse (GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler, String i_responseAsText, HttpError i_httpError, Byte[] i_responseAsBytes, String i_errorPayload = null, Dictionary<String, String> i_responseHTTPHeader = null)
		{
			GGErrorAPIResponse errorResponse = GGApiUtils.ParseErrorResponse (i_responseAsText, i_httpError, i_errorPayload);
			if (errorResponse != null)
			{
				i_errorResponseHandler (errorResponse, i_responseAsText);
			}
			else
			{
				i_errorResponseHandler (GGApiUtils.CreateGenericResponseParseError (i_responseAsText), i_responseAsText);
			}
		}

		/// <summary>
		/// The gate between deserialization and the caller. A null response, or a failed signature
		/// check when validation is not skipped, becomes a generic parse error for the error
		/// handler. Otherwise the success handler receives the response object together with the
		/// raw text.
		/// </summary>
		private void processSuccessAPIResponse (GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler, GGBaseAPIResponse i_successResponse, string i_responseAsText, bool i_skipValidation = false)
		{
			// Some of our API responses do not have the DataTimestamp or Hash parts but they have the Status part
			if (i_successResponse == null || (!i_skipValidation && !this.validateAPIResponse (i_successResponse, sharedS)))
			{
				i_errorResponseHandler (GGApiUtils.CreateGenericResponseParseError (i_responseAsText), i_responseAsText);
			}
			else
			{
				// A missing or empty Status defaults to "ok", so success handlers always see a
				// non-empty Status even when the body omitted it.
				if (string.IsNullOrEmpty (i_successResponse.Status))
				{
					i_successResponse.Status = "ok";
				}

				i_successResponseHandler (i_successResponse, i_responseAsText);
			}
		}
	}
}
