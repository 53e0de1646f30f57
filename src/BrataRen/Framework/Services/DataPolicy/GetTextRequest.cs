/*
 * Asks the GDPR API for text in one language. Validate adds only a non-empty Language to the base
 * checks, so Hash may be empty.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class GetTextRequest : GGBaseAPIRequest
	{
		[JsonProperty(PropertyName = "language")]
		public String Language;

		[JsonProperty(PropertyName = "hash")]
		public String Hash;

		public override bool Validate ()
		{
			return base.Validate () && !string.IsNullOrEmpty (Language);
		}
	}
}
