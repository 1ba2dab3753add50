/// <summary>
/// Cue numbers of the battle's sound effects that have names of their own.
/// </summary>
public static class SoundDefines
{
	public static class SE
	{
		public const int GRDSAW_START = 475;
		public const int GRDSAW_STOP = 476;
		public const int FIRESTATUE_FIRE = 477;
	}
}
