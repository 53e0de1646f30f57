/*
 * One response type per GDPR API call. All of them except GetUserDataResponse add nothing, so they
 * validate exactly like GGBaseAPIResponse.
 */
using System.Collections.Generic;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class AcceptToSResponse : GGBaseAPIResponse {}

	public class AcceptConsentResponse : GGBaseAPIResponse {}

	public class DenyConsentResponse : GGBaseAPIResponse {}

	public class ShowPersonalDataRequestResponse : GGBaseAPIResponse {}

	public class GetTextResponse : GGBaseAPIResponse {}

	public class GetLanguageContentResponse : GGBaseAPIResponse {}

	public class GetUserDataResponse : GGBaseAPIResponse
	{
		/// <summary>
		/// Json.NET leaves this null when the body has no userdata field.
		/// </summary>
		public Dictionary<string, object> userdata;
	}
}
