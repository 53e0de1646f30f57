/*
 * Maps SupportedLanguage values to translator objects and lists the enum's values as integers.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy
{
	public static class SupportedLanguagePrototype
	{
		public static Translator CreateTranslator (this SupportedLanguage language)
		{
			Translator result = null;
			// Each call builds a new translator; a value with no case leaves result null.
			switch (language) {
			case SupportedLanguage.EN:
				result = new Localization.EN ();
				break;
			case SupportedLanguage.DE:
				result = new Localization.DE ();
				break;
			case SupportedLanguage.ES:
				result = new Localization.ES ();
				break;
			case SupportedLanguage.FR:
				result = new Localization.FR ();
				break;
            case SupportedLanguage.IT:
                result = new Localization.IT();
                break;
		}
		return result;
	}

	public static int[] ToIntArray()
	{
		List<int> supportedLanguageValues = new List<int>();
		// Enum.GetValues yields every declared member, so the array follows the enum's definition
		// with no code change.
		foreach (SupportedLanguage language in Enum.GetValues(typeof(SupportedLanguage)))
		{
			supportedLanguageValues.Add((int)language);
		}
		return supportedLanguageValues.ToArray();
	}
}
}
