/*
 * A request body carrying "language", "email" and "email_verification_code"; it validates only
 * when the base check passes and all three fields are non-empty.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class VerifyEmailForShowPersonalDataRequest : GGBaseAPIRequest
	{
		[JsonProperty(PropertyName = "language")]
		public String Language;

		[JsonProperty(PropertyName = "email")]
		public String Email;

		[JsonProperty(PropertyName = "email_verification_code")]
		public String EmailVerificationCode;

		public override bool Validate ()
		{
			return base.Validate () && !string.IsNullOrEmpty (Language) && !string.IsNullOrEmpty (Email) && !string.IsNullOrEmpty (EmailVerificationCode);
		}
	}
}
