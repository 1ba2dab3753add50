/// <summary>
/// Option page of the battle check: shows or hides the 3D background.
/// </summary>
public class DebugBattlePageOption : DebugBattlePageBase
{
	public DebugBattlePageOption() : base("DebugBattlePageScrollCommon.prefab")
	{
		behaviour.AddButton("Background").onClick.AddListener(this.OnClickBackgroundButton);
	}

	public override string GetName()
	{
		return "オプション.";
	}

	private void OnClickBackgroundButton()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		// 背景の表示・非表示を切り替える.
		bool active = DebugBattleCheckOperator.instance.IsActive3DBackfround();
		DebugBattleCheckOperator.instance.SetActive3DBackfround(!active);
	}
}
