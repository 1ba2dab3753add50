using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The device's language settings sent with the login: the system language, the culture, its
/// language code and the game language picked for it first. PackDsp reads them at start.
/// </summary>
public static class BrisanixDspPack
{
	public static string languageLabel = string.Empty;
	public static string languageClass = string.Empty;
	public static string languageAttribute = string.Empty;
	public static string languageFirst = string.Empty;

	public static IEnumerator PackDsp()
	{
		languageLabel = Application.systemLanguage.ToString();
		languageClass = CultureInfo.CurrentCulture.Name;
		languageAttribute = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		languageFirst = Language.GetFirstLanguageKey();
		yield break;
	}
}
