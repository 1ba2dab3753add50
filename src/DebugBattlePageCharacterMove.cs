/// <summary>
/// Debug page for moving the target character by hand: building the page nudges the character up,
/// and the two visibility hooks switch the lockPosition flag of its DebugBattleDragRotator off and
/// back on.
/// </summary>
public class DebugBattlePageCharacterMove : DebugBattlePageBase
{
	public DebugBattlePageCharacterMove() : base("DebugBattlePageCharacterMove.prefab") {
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.targetCharacter) {
			return;
		}
		var pos = DebugBattleCheckOperator.instance.targetCharacter.transform.localPosition;
		// Each construction adds another 0.05 to the local y, and nothing here lowers it again.
		pos.y += 0.05f;
		DebugBattleCheckOperator.instance.targetCharacter.transform.localPosition = pos;
	}

	public override string GetName() { return "キャラクター移動中"; }

	protected override void OnVisible()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.targetCharacter) {
			return;
		}
		var rotator = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<DebugBattleDragRotator>();
		if (null == rotator) {
			return;
		}
		rotator.lockPosition = false;
	}

	protected override void OnInvisible()
	{
		if (null == DebugBattleCheckOperator.instance) {
			return;
		}
		if (null == DebugBattleCheckOperator.instance.targetCharacter) {
			return;
		}
		var rotator = DebugBattleCheckOperator.instance.targetCharacter.GetComponent<DebugBattleDragRotator>();
		if (null == rotator) {
			return;
		}
		// Restores the lock that OnVisible cleared; with no rotator component both hooks leave the
		// character as is.
		rotator.lockPosition = true;
	}
}
