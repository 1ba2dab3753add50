using UnityEngine;

/// <summary>
/// BrisanixGuildManager のページ状態の共通部分。状態に入るとページを開き、管理側の "Close" (BroadcastMessage) で閉じる。
/// </summary>
public class BrisanixGuild_PageControllerBase<T> : PageControllerBase<T> where T : MonoBehaviour
{
	/// <summary>状態に入った時: ページを開く</summary>
	public void Initialize()
	{
		Open();
	}

	/// <summary>状態の毎フレーム処理: 操作はボタンのコールバックで受けるので、ここですることはない</summary>
	public void Exec()
	{
	}
}
