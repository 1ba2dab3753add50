/*
 * Keeps one CriAtom audio component alive across scenes. The first instance registers the ACF and
 * loads the BUILDIN cue sheet, and later instances destroy themselves.
 */
using UnityEngine;

using System.IO;

public class BrisanixCriAtom:MonoBehaviour
{
	static CriAtom criAtomInstance = null;

	public static bool isError = false;

	void Awake()
	{
		if(criAtomInstance!=null)
		{
			Destroy(gameObject);
			return;

		}

		DontDestroyOnLoad(this);
		criAtomInstance = gameObject.AddComponent<CriAtom>();

		CriAtomEx.RegisterAcf(null, Path.Combine(CriWare.streamingAssetsPath, "Brisanix.acf"));

		CriAtomCueSheet cueSheet = CriAtom.AddCueSheet("BUILDIN", "BUILDIN.acb", "BUILDIN.awb",null);
		// isError is set only when the cue sheet fails to load.
		if(cueSheet==null)
			isError = true;
	}
}
