/*
 * Request body for accepting the terms. It adds a language field, sent as "language", and
 * validation also fails unless that field is non-empty.
 */
using System;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
	public class AcceptToSRequest : GGBaseAPIRequest
	{
		[JsonProperty(PropertyName = "language")]
		public String Language;

		public AcceptToSRequest ()
		{

		}

		public override bool Validate ()
		{
			return base.Validate () && !string.IsNullOrEmpty (Language);
		}
	}
}
