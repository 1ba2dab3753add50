/*
 * Reads the device's default Java locale through Unity's Android bridge and returns its language,
 * and for diagnostics also its full string and country, each lowercased when not empty.
 */
using UnityEngine;

public class LocalePlugin
{
	/// <summary>
	/// 現在の言語を取得する.
	/// </summary>
	/// <returns>言語名</returns>
	public static string GetCurrentLanguageCode()
	{
		string language = string.Empty;
		
		using (AndroidJavaClass local = new AndroidJavaClass("java.util.Locale"))
		{
			using (AndroidJavaObject default_local = local.CallStatic<AndroidJavaObject>("getDefault"))
			{
				language = default_local.Call<string>("getLanguage");//端末の言語設定			
			}
		}
		
		// Lowercasing is skipped on null or empty, so such a value is returned as it came from
		// Java.
		if (!string.IsNullOrEmpty(language))
			language = language.ToLower();
		
		return language;
	}

	public static string[] GetLocalInfo()
	{
		// Slots: 0 is the full locale string, 1 the language, 2 the country, and 3 the result of
		// GetCurrentLanguageCode, which repeats slot 1 through a second locale lookup.
		string[] local_info = new string[4];

		using (AndroidJavaClass local = new AndroidJavaClass("java.util.Locale"))
		{
			using (AndroidJavaObject default_local = local.CallStatic<AndroidJavaObject>("getDefault"))
			{
				local_info[0] = default_local.Call<string>("toString");	
				local_info[1] = default_local.Call<string>("getLanguage");	
				local_info[2] = default_local.Call<string>("getCountry");	
			}
		}
		local_info[3] = GetCurrentLanguageCode();

		for(int i = 0; i < local_info.Length; ++i){
			if (!string.IsNullOrEmpty(local_info[i]))
				local_info[i] = local_info[i].ToLower();
		}

		return local_info;
	}
}
