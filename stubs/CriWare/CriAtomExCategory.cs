// Stand-in for CRI ADX2's CriAtomExCategory: mute state kept by category name.
using System.Collections.Generic;

public static class CriAtomExCategory
{
	private static readonly HashSet<string> muted = new HashSet<string>();

	public static bool IsMuted(string name)
	{
		return name != null && muted.Contains(name);
	}

	public static void Mute(string name, bool mute)
	{
		if (mute) {
			muted.Add(name);
		} else {
			muted.Remove(name);
		}
	}
}
