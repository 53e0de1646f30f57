using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
	/// <summary>
	/// Base of the per-language phrase maps. Instance is the translator the dialogs read.
	/// </summary>
	public abstract class Translator
	{
		protected Dictionary<string, string> phraseMap;

		public abstract SupportedLanguage Language { get; }

		public static Translator Instance { get; private set; }

		/// <summary>
		/// Picks the translator of the system language; languages without one get English.
		/// </summary>
		public static void SwitchTranslationViaSystemLanguage (SystemLanguage i_language)
		{
			SupportedLanguage language;
			switch (i_language) {
			case SystemLanguage.German: language = SupportedLanguage.DE; break;
			case SystemLanguage.Spanish: language = SupportedLanguage.ES; break;
			case SystemLanguage.French: language = SupportedLanguage.FR; break;
			case SystemLanguage.Italian: language = SupportedLanguage.IT; break;
			default: language = SupportedLanguage.EN; break;
			}
			Instance = language.CreateTranslator ();
		}

		/// <summary>
		/// Takes the get-language-content response text: {"content": {"Phrase_Key": "text", ...}, ...}.
		/// Each phrase given there replaces the built-in one.
		/// </summary>
		public void SetTranslationsFromJSON (string i_json)
		{
			var content = JObject.Parse (i_json)["content"] as JObject;
			if (content == null)
			{
				return;
			}
			foreach (var phrase in content.Properties ())
			{
				phraseMap[phrase.Name] = (string)phrase.Value;
			}
		}

		/// <summary>
		/// The text of a Phrase key; an unknown key is returned as it is.
		/// </summary>
		public string Translate (string i_phrase)
		{
			string text;
			return phraseMap.TryGetValue (i_phrase, out text) ? text : i_phrase;
		}
	}
}
