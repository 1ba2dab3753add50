/*
 * Tracks whether a trap has been set off and lets the player rearm it, alone or together with all
 * traps, by paying resources. It can also sell the trap. isUsed is the only state; Recycle clears
 * it. A level-up also rearms the trap.
 */
using System.Collections.Generic;

namespace TALDAREN.Logic
{
public class LogicUTrap : LogicUnit
{
	public LogicUTrap( int unitId )
	{
	}

	//------------------------------------------------------------

	private bool m_isUsed;

	public override bool isUsed {
		get {
			return m_isUsed;
		}
		set {
			m_isUsed = value;
		}
	}

	/// <summary>
	/// Rearming only resets the used flag; it has no cost here, because the commands charge before
	/// they call it.
	/// </summary>
	public override void Recycle()
	{
		if( isUsed ) {
			//被っている帽子を被り直す
			isUsed = false;
		}
	}

	//-------------------------------------------------------------

	public override CommandResult CommandRecycle( CommandRecycleArgs args )
	{
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}

		// An unused trap has nothing to rearm, so the command fails before any payment.
		if( !isUsed ) {
			return CommandResult.Failed;
		}

		//コストを払って罠破棄
		Cost cost = unitInfoCache.rearmCost;
		// Resources are checked before Pay, so a failed check leaves the trap and the resources
		// unchanged.
		if( Singleton<LogicResource>.instance.HasResource( cost ) ) {
			Singleton<LogicResource>.instance.Pay( cost );
			Recycle();
			return CommandResult.Success;
		}

		return CommandResult.Failed;
	}

	/// <summary> コマンド処理：全帽子の被り直し </summary>
	public override CommandResult CommandAllRecycle( CommandAllRecycleArgs args )
	{
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}
		
		//リサイクル不可
		if( !TrapRecycle.CanAllRecycle() ) {
			return CommandResult.Failed;
		}

		//リサイクル
		Cost cost = TrapRecycle.CalcAllRecycleCost();
		if( Singleton<LogicResource>.instance.HasResource( cost ) ) {
			Singleton<LogicResource>.instance.Pay( cost );
			TrapRecycle.AllRecycle();
			return CommandResult.Success;
		}
		
		return CommandResult.Failed;
	}

	/// <summary> コマンド処理：売却 (the payback goes to the stock, the broken trap leaves the room) </summary>
	public override CommandResult CommandSell( CommandSellArgs args )
	{
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}
		Singleton<LogicResource>.instance.Add( sellPayback );
		// Setting Broken is the only step that takes the sold trap out of use; the payback is
		// added first.
		status = LogicUnitStatus.Broken;
		return CommandResult.Success;
	}

	//---------------------------------------------------------------

	/// <summary> 罠のレベルアップイベント </summary>
	protected override void LevelUpEvent( long time )
	{
		Recycle();
	}

	public override int[] GetActiveMenu(int modeNo)
	{
		switch(modeNo)
		{
		case 0:
			List<int> menus = new List<int>();
			menus.Add(0); //戻るボタン
			switch(this.status)
			{
			case LogicUnitStatus.UnderConstruction:
			case LogicUnitStatus.Upgrading:
				menus.Add(5); //レベルアップボタン
				menus.Add(6); //クルーベンツボタン
				break;
			default:
				menus.Add(1); //移動
				menus.Add(16); //外観変更
				menus.Add(15); //再装填
				break;
			}
			return menus.ToArray();
		}
		return GetDefaultActiveMenus(modeNo);
	}
}
}	// namespace TALDAREN.Logic
