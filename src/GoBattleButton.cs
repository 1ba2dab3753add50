using UnityEngine;

/// <summary>
/// リプレイのバトルを始める (GameInfoBrisanix に入れたリプレイ情報でバトルシーンへ)
/// </summary>
public class GoBattleButton : MonoBehaviour
{
	public void GoReplay()
	{
		GameInfoBrisanix.instance.battleMode = GameInfoBrisanix.BattleMode.REPLAY;
		BrisanixSceneChangeManager.instance.LoadLevel(Scene.Battle);
	}
}
