/*
 * Declares one callback-based method per GDPR API action, each taking its request object plus
 * success and error callbacks. The Handler and ErrorHandler aliases point at the delegates in
 * GDPRClientServiceConsts. PostStatusToServer is the general form, taking a URL, a parameter
 * object and an action path.
 */
using System;
using Handler = BrataRen.Framework.Services.DataPolicy.GDPRClientServiceConsts.InternalPostStatusSuccessHandler;
using ErrorHandler = BrataRen.Framework.Services.DataPolicy.GDPRClientServiceConsts.InternalPostStatusErrorHandler;

namespace BrataRen.Framework.Services.DataPolicy
{
	public interface IGDPRClientAPIAdapter
	{
		void AcceptToS (AcceptToSRequest i_request, Handler i_success, ErrorHandler i_error);
		void AcceptConsent (AcceptConsentRequest i_request, Handler i_success, ErrorHandler i_error);
		void DenyConsent (DenyConsentRequest i_request, Handler i_success, ErrorHandler i_error);
		void ShowPersonalDataRequest (ShowPersonalDataRequestRequest i_request, Handler i_success, ErrorHandler i_error);
		void VerifyEmailForShowPersonalData (VerifyEmailForShowPersonalDataRequest i_request, Handler i_success, ErrorHandler i_error);
		void DeletePersonalDataRequest (DeletePersonalDataRequestRequest i_request, Handler i_success, ErrorHandler i_error);
		void GetTextRequest (GetTextRequest i_request, Handler i_success, ErrorHandler i_error);
		void GetLanguageContentRequest (GetLanguageContentRequest i_request, Handler i_success, ErrorHandler i_error);
		void GetUserData (GetUserDataRequest i_request, Handler i_success, ErrorHandler i_error);
		/// <summary>
		/// Success handlers receive a plain GGBaseAPIResponse. A caller that needs a subtype's
		/// fields must cast it or re-read the raw text passed alongside.
		/// </summary>
		void PostStatusToServer (String i_url, RequestParameter i_parameters, String i_actionPath, Handler i_success, ErrorHandler i_error);
	}
}
