/// <summary>
/// Application versions as numbers that compare in order: "major.minor.patch" gives
/// major * 1000000 + minor * 1000 + patch; a part that is missing or not a number counts as 0.
/// </summary>
public static class ApplicationVersion
{
	public static int ToInt(string version)
	{
		if (string.IsNullOrEmpty(version)) return 0;

		string[] parts = version.Split('.');
		int result = 0;
		for (int i = 0; i < 3; ++i)
		{
			int part = 0;
			if (i < parts.Length)
			{
				int.TryParse(parts[i].Trim(), out part);
			}
			result = result * 1000 + part;
		}
		return result;
	}
}
