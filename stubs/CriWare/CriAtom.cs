// Stand-in for CRI ADX2's CriAtom component: keeps the table of cue sheets that were added (no sound is loaded).
using System.Collections.Generic;
using UnityEngine;

public class CriAtom : MonoBehaviour
{
	private static readonly Dictionary<string, CriAtomCueSheet> cueSheets = new Dictionary<string, CriAtomCueSheet>();

	public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder)
	{
		var cueSheet = new CriAtomCueSheet();
		cueSheet.name = name;
		cueSheet.acbFile = acbFile;
		cueSheet.awbFile = awbFile;
		cueSheet.acb = new CriAtomExAcb(acbFile);
		cueSheets[name] = cueSheet;
		return cueSheet;
	}

	public static CriAtomCueSheet GetCueSheet(string name)
	{
		CriAtomCueSheet cueSheet;
		return cueSheets.TryGetValue(name, out cueSheet) ? cueSheet : null;
	}

	public static void RemoveCueSheet(string name)
	{
		cueSheets.Remove(name);
	}

	public static CriAtomExAcb GetAcb(string cueSheetName)
	{
		var cueSheet = GetCueSheet(cueSheetName);
		return cueSheet != null ? cueSheet.acb : null;
	}
}
