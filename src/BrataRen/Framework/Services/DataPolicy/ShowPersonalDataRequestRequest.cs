/*
 * A request body for the show-my-data call, serialized as "language" and "email"; it validates
 * only when the base check passes and both fields are non-empty.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class ShowPersonalDataRequestRequest : GGBaseAPIRequest
	{
		[JsonProperty(PropertyName = "language")]
		public String Language;

		[JsonProperty(PropertyName = "email")]
		public String Email;

		public override bool Validate ()
		{
			return base.Validate () && !string.IsNullOrEmpty (Language) && !string.IsNullOrEmpty (Email);
		}
	}
}
