/*
 * Request body for denying consent. It carries language and locale under those JSON names, and
 * validation requires both to be non-empty on top of the base checks.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class DenyConsentRequest : GGBaseAPIRequest
	{
		[JsonProperty(PropertyName = "language")]
		public String Language;

		[JsonProperty(PropertyName = "locale")]
		public String Locale;

		public DenyConsentRequest ()
		{

		}

		public override bool Validate ()
		{
			return base.Validate () && !string.IsNullOrEmpty (Language) && !string.IsNullOrEmpty (Locale);
		}
	}
}
