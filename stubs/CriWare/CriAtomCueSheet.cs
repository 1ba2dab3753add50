// Stand-in for CRI ADX2's CriAtomCueSheet: one added cue sheet and its ACB.
public class CriAtomCueSheet
{
	public string name;
	public string acbFile;
	public string awbFile;
	public CriAtomExAcb acb;
}
