/*
 * Asks the GDPR API for the user's data in one language. Validate also requires Language to be
 * non-empty.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class GetUserDataRequest : GGBaseAPIRequest
	{
		[JsonProperty(PropertyName = "language")]
		public String Language;

		public override bool Validate ()
		{
			return base.Validate () && !string.IsNullOrEmpty (Language);
		}
	}
}
