// Stand-in for CRI ADX2's CriAtomExPlayback: the id of one started cue.
public struct CriAtomExPlayback
{
	public uint id;

	public CriAtomExPlayback(uint id)
	{
		this.id = id;
	}
}
