using UnityEngine.UI;

/// <summary>
/// Confirm page of a generated character or object: the common prefab's Move button leads to
/// moving it; each confirm page adds its own buttons.
/// </summary>
public abstract class DebugBattlePageConfirmBase : DebugBattlePageBase
{
	protected DebugBattlePageConfirmBase(string prefabName) : base(prefabName)
	{
		Button moveButton = TALDAREN.Utility.GetComponentDeep<Button>(behaviour.contentRoot, "Move");
		if (null == moveButton)
		{
			moveButton = behaviour.AddButton("Move");
		}
		moveButton.onClick.AddListener(this.OnClickMoveButton);
	}

	/// <summary>
	/// 移動ボタン: 生成したものをドラッグで動かすページに移る.
	/// </summary>
	protected virtual void OnClickMoveButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.gui) {
			return;
		}
		DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageCharacterMove>();
	}
}
