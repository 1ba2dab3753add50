// Stand-in for CRI ADX2's CriAtomExAcb: one ACB; no ACB file is read, so its cue list is empty.
public class CriAtomExAcb
{
	public string path { get; private set; }

	public CriAtomExAcb(string path)
	{
		this.path = path;
	}

	public CriAtomEx.CueInfo[] GetCueInfoList()
	{
		return new CriAtomEx.CueInfo[0];
	}
}
