using System;

/// <summary>
/// バトルの録画 (Everyplay) を始める・止める
/// </summary>
public static class BrisanixEveryPlayController
{
	/// <summary>
	/// この端末で録画できるか
	/// </summary>
	public static bool IsRecordingSupported
	{
		get { return Everyplay.IsRecordingSupported(); }
	}

	public static void StartRecording()
	{
		if (IsRecordingSupported && !Everyplay.IsRecording())
		{
			Everyplay.StartRecording();
		}
	}

	/// <summary>
	/// 録画を止め、止まったら onStopped を呼ぶ
	/// </summary>
	public static void StopRecording(Action onStopped)
	{
		if (Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
		}
		if (onStopped != null)
		{
			onStopped();
		}
	}
}
