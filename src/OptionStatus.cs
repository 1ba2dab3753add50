using UnityEngine;

/// <summary>
/// Plain holder of option values. Every toggle starts off and the login strings start null.
/// </summary>
public class OptionStatus
{
	/// <summary>
	/// BGMオンオフ
	/// </summary>
	protected bool bgm = false;

	/// <summary>
	/// SEオンオフ
	/// </summary>
	protected bool se = false;

	/// <summary>
	/// push通知オンオフ
	/// </summary>
	protected bool push = false;

	/// <summary>
	/// Facebookログイン情報
	/// </summary>
	protected string facebook;

	/// <summary>
	/// Twitterログイン情報
	/// </summary>
	protected string twitter;

}
