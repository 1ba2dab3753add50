using UnityEngine;
using System.Collections;
using TALDAREN;

/// <summary>
/// 戦闘への入口: 戦い方 (テスト・リプレイ・チュートリアル) を GameInfoBrisanix に置いて戦闘シーンを読む.
/// リプレイの部屋やログの場所は呼ぶ側が先に GameInfoBrisanix に入れておく
/// </summary>
public class GoBattleButton : MonoBehaviour
{
	// バトルメニューの入力欄 (相手のユーザーID)
	public UILabel uilabel;

	/// <summary>
	/// 自分の部屋でテスト戦闘をする (部屋の情報は戦闘シーンが取り直す)
	/// </summary>
	public void PlayMyRoom()
	{
		GameInfoBrisanix.instance.matchingInfo = null;
		GameInfoBrisanix.instance.isRaid = false;
		GoBattle(GameInfoBrisanix.BattleMode.TESTPLAY);
	}

	/// <summary>
	/// GameInfoBrisanix に置かれたログを再生する
	/// </summary>
	public void GoReplay()
	{
		GoBattle(GameInfoBrisanix.BattleMode.REPLAY);
	}

	/// <summary>
	/// チュートリアルの攻撃戦闘を始める (シーンの読み込みが始まったところで戻る)
	/// </summary>
	public IEnumerator GoTutorialAttackBattle()
	{
		GameInfoBrisanix.instance.isRaid = false;
		GoBattle(GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK);
		yield break;
	}

	/// <summary>
	/// 戦闘へ行くのをやめる (読み込みがもう始まっていれば何もしない)
	/// </summary>
	public void Cancel()
	{
		if (!SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.isLoadingLevel)
		{
			GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.NONE;
		}
	}

	private void GoBattle(GameInfoBrisanix.BattleMode mode)
	{
		GameInfoBrisanix.instance.battleMode = mode;
		SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Battle);
	}
}
