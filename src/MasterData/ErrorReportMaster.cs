/*
 * Error report settings: an on/off flag and the log strings to exclude.
 */
using System;

/// <summary>エラーレポートの設定</summary>
[Serializable]
public class ErrorReportMaster
{
	public bool is_enable;
	public string[] exclusing_logs;
}
