// Stand-in for CRI ADX2's CriAtomEx: the ACF registration and the CueInfo record.
public static class CriAtomEx
{
	public static string acfPath { get; private set; }

	public struct CueInfo
	{
		public int id;
		public string name;
		/// <summary>Length in milliseconds; negative for a looping cue.</summary>
		public long length;
	}

	public static void RegisterAcf(CriFsBinder binder, string acfPath)
	{
		CriAtomEx.acfPath = acfPath;
	}
}
