using System;

/// <summary>
/// Everyplay によるバトルの録画: 端末が録画できるか、録画の開始と停止 (停止を待つ呼び出し元へ知らせる)
/// </summary>
public static class BrisanixEveryPlayController
{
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
