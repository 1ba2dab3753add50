// Stand-in for the Everyplay replay-recording SDK: never records, metadata is kept.
using System.Collections.Generic;

public static class Everyplay
{
	public static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static void StartRecording()
	{
	}

	public static void StopRecording()
	{
	}

	public static void SetMetadata(string key, object val)
	{
		metadata[key] = val;
	}
}
