namespace Brisanix
{
	/// <summary>
	/// Voice cues of the VOICE cue sheet, played by their cue numbers.
	/// </summary>
	public enum VOICE
	{
		None = 0,
	}
}
