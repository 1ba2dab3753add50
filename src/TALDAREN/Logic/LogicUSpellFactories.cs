/*
 * Runs a spell workshop: a queue of spells being refined and a stock of finished spells, each a
 * list of (spell_id, num) entries. Only the head entry is timed. UpdateUnit moves finished units
 * from the queue to the stock, one unit at a time, and advances refining_start_time so leftover
 * time carries over. The refine, cancel and quick-finish commands change the two lists and then
 * call UpdateState, which keeps state in step with whether the queue is empty. A per-spell
 * creation history counts every unit that finishes, whether by time or by quick finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALDAREN.Logic
{
public class LogicUSpellFactories : LogicUnit, IFactoryUnit
{

	//-- properties ---------------------------------------------
	public enum State
	{
		Waiting,
		Rifining,
	}
	/// <summary>
	/// Set only by UpdateState: Rifining while aRefinings has entries, Waiting otherwise.
	/// CommandUpgrade reads it to refuse upgrades during refining.
	/// </summary>
	public State state;


	//-- fields -------------------------------------------------
	public enum ListType
	{
		Refining,
		Stocked,
	}

	/// <summary>
	/// Queue of spells being refined, in order; only the entry at index 0 is timed against
	/// refining_start_time.
	/// </summary>
	protected List<SpellDesc> aRefinings = new List<SpellDesc>();
	/// <summary>
	/// Finished spells; CommandRefineSpell does not check HasCapacity, so callers check it
	/// themselves.
	/// </summary>
	protected List<SpellDesc> aStocked = new List<SpellDesc>();

	/// <summary>
	/// Read from the building master for the current level; level_info is indexed by level - 1, so
	/// level must be at least 1.
	/// </summary>
	public int capacity
	{
		get
		{
			return
				Convert.ToInt32( Worker.WorkerMasterData.instance.buildingMaster[ unitType ].level_info[ level - 1 ].property.capacity );
		}
	}
	public bool isRefining
	{
		get
		{
			return aRefinings.Count > 0;
		}
	}
	/// <summary>
	/// Time when the head unit began refining. UpdateUnit advances it by one refining_time per
	/// finished unit, and CommandRefineSpell resets it when the queue is empty.
	/// </summary>
	protected long refining_start_time;
	/// <summary>
	/// The last state returned by GetProgressState, used to tell when the head spell changed so the
	/// sprite is sent again.
	/// </summary>
	private UnitProgressState oldProgressState;

	/// <summary>
	/// Total units ever finished, per spell_id; created lazily again if null.
	/// </summary>
	protected Dictionary< int, HistoryDesc > history = new Dictionary<int, HistoryDesc>();

	//--------------------------------------------------------------

	protected void AddSpell( List<SpellDesc> aSpellDesc, int spell_id, int num )
	{
		// Merges into the first entry with the same spell_id, so lists built only through AddSpell
		// hold one entry per spell.
		bool is_added = false;
		foreach( SpellDesc desc in aSpellDesc ) {
			if( desc.spell_id == spell_id ) {
				desc.num += num;
				is_added = true;
				break;
			}
		}
		if( !is_added ) {
			aSpellDesc.Add( new SpellDesc( spell_id, num ) );
		}
	}
	protected void AddSpell( List<SpellDesc> aSpellDesc, int spell_id )
	{
		AddSpell( aSpellDesc, spell_id, 1 );
	}

	protected bool RemoveSpell( List<SpellDesc> aSpellDesc, int spell_id, int num )
	{
		bool is_successful = false;

		// A num of zero or less removes nothing and reports failure.
		if( num > 0 ) {
			for( int i = 0; i < aSpellDesc.Count; i++ ) {
				if( aSpellDesc[i].spell_id == spell_id ) {
					// An entry holding num units or fewer is dropped whole, and this still counts
					// as success; removing 5 from an entry of 3 empties it.
					if( aSpellDesc[i].num <= num ) {
						aSpellDesc.RemoveAt( i );
					} else {
						aSpellDesc[i].num -= num;
					}
					is_successful = true;
					break;
				}
			}
		}

		return is_successful;
	}

	protected bool RemoveSpell( List<SpellDesc> aSpellDesc, int spell_id )
	{
		return RemoveSpell( aSpellDesc, spell_id, 1 );
	}

	protected bool IsExist( List<SpellDesc> aSpellDesc, int spell_id )
	{
		foreach( SpellDesc desc in aSpellDesc ) {
			if( desc.spell_id == spell_id ) {
				return true;
			}
		}
		return false;
	}
	protected int GetIndex( List<SpellDesc> aSpellDesc, int spell_id )
	{
		for( int i = 0; i < aSpellDesc.Count; i++ ) {
			if( aSpellDesc[i].spell_id == spell_id ) {
				return i;
			}
		}
		// -1 means the spell is not in the list.
		return -1;
	}

	public override bool UpdateUnit( long time )
	{
		bool ret = base.UpdateUnit( time );

		// Finishes as many head units as the elapsed time covers. Example with refining_time 60,
		// start 0, now 150 and three units queued: the first unit is done at 150 and start becomes
		// 60; the second is done at 90 elapsed and start becomes 120; the loop stops at 30
		// elapsed, leaving one unit in progress.
		while( aRefinings.Count > 0 ) {
			int time_refining = Span( refining_start_time, Clock.instance.GetTime() );
			if( time_refining >= 0 ) {
				SpellDesc target = aRefinings[0];
				SpellMaster spell_master = Worker.WorkerMasterData.instance.spellMaster[target.spell_id];
				if( spell_master != null ) {
					// Every unit whose time has passed completes. The start time is advanced by
					// refining_time, so leftover time is carried to the next unit.
					if( time_refining >= spell_master.refining_time ) {
						BrisanixSoundManager.se.Play( Brisanix.SE.ID_205 );	//default効果音再生
						
						RemoveSpell( aRefinings, target.spell_id );
						AddSpell( aStocked, target.spell_id );			//魔法完成数インクリメント

						AddHistoryCreationCount( target.spell_id, 1 );
						
						//魔法工房にて精製した時の通知
						SingletonMonoBehaviour<BrisanixMagicLabManager>.instance.CallQuest05( target.spell_id );
						
						refining_start_time += spell_master.refining_time;	//次の精製の開始時刻.
						continue;
					}
				}
			} else {
				//時間が整合しない時、更新不可.
				ret = false;
			}
			// Reached when the head is not yet done, its master entry is missing, or the time went
			// backwards.
			break;
		}
		
		UpdateState();
		
		return ret;
	}

	//-------------------------------------------------------------

	public override CommandResult CommandUpgrade( CommandUpgradeArgs args )
	{
		if( state == State.Rifining ) {
			return CommandResult.Failed;
		}

		return base.CommandUpgrade( args );
	}

	public override CommandResult CommandRefineSpell( CommandSpellRefineArgs args )
	{
		//コマンド実行前処理.
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}

		//Master data.
		SpellMaster m = Worker.WorkerMasterData.instance.spellMaster[args.spellID];
		if( m == null ) {
			return CommandResult.Failed;
		}

		//魔法工房→呪文精製コスト.
		BrisanixLogicSpellInfo spell = LogicDataBase.instance.GetSpellInfo(args.spellID);
		Cost refine_cost = new Cost( spell.refine_cost_type, spell.refine_cost );

		//呪文精製コストが足りるか調べる.
		if( LogicCost.Pay( refine_cost.type, refine_cost.value ) ) {
			//Magiculeが足りたので呪文精製.
			if( aRefinings.Count == 0 ) {
				// Only an idle queue restarts the clock; adding to a busy queue must not reset the
				// head's progress.
				refining_start_time = Clock.instance.GetTime();
			}

			// A spell already queued merges into its existing entry at that entry's position
			// rather than going to the end.
			AddSpell( aRefinings, args.spellID );
		} else {
			return CommandResult.Failed;
		}

		UpdateState();

		return CommandResult.Success;
	}

	public override CommandResult CommandRefineCancelSpell( CommandSpellCancelArgs args )
	{
		//コマンド実行前処理.
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}

		//精製リストに指定された魔法が存在するか調べる.
		if( !IsExist( aRefinings, args.spellID ) ) {
			return CommandResult.AlreadyFinished;
		}

		//先頭の要素が抹消されるかどうか調べる.
		//ひとつしかなければキャンセルして先頭の要素が抹消される.
		bool is_head_deleted = (GetIndex( aRefinings, args.spellID) == 0);	//0は先頭の要素.

		//要素を消す.
		if( !RemoveSpell( aRefinings, args.spellID ) ) {
			return CommandResult.Failed;
		}

		//魔法工房→呪文精製のコスト.
		BrisanixLogicSpellInfo spell = LogicDataBase.instance.GetSpellInfo(args.spellID);

		//返金する.
		Singleton<LogicResource>.instance.Add( spell.refineCost);

		//削除された要素が先頭で同じIDが存在しない場合は、精製を止めて時間をリセットしたいので。
		if( is_head_deleted && !IsExist( aRefinings, args.spellID ) ) {
			// The head entry is gone, so the next entry starts timing now. If the head still has
			// units left, its partial progress is kept.
			refining_start_time = Clock.instance.GetTime();
		}

		UpdateState();

		return CommandResult.Success;
	}

	public override CommandResult CommandAllRefineCancelSpell( CommandSpellCancelArgs args )
	{
		//A commnad process before command processing.
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}

		//Drop all spell info.
		aRefinings.Clear();

		UpdateState();

		return base.CommandAllRefineCancelSpell( args );
	}

	//--------------------------------------------------------------

	public override CommandResult CommandQuickFinishSpell( CommandSpellQuickFinishArgs args )
	{
		//コマンド実行前処理.
		if( !PreCommandProcessing( args.time ) ) {
			return CommandResult.Failed;
		}

		// Also runs UpdateUnit first, so units that are already finished move to the stock before
		// the cost is worked out.
		QuickFinishState quick_finish_state = GetQuickFinishState( args.time );
		switch( quick_finish_state ) {
		case QuickFinishState.AlreadyFinished:{
				return CommandResult.AlreadyFinished;
			}
		case QuickFinishState.NotSupport:
		case QuickFinishState.NotEnoughGem:{
				return CommandResult.Failed;
			}
		}

		//リソースコストを払う.
		Cost cost = GetQuickFinishCost( args.time );
		if( LogicCost.Pay( cost.type, cost.value ) ) {
			//クイックフィニッシュ.
			//残っているもの全て、石化済みにする.
			foreach( SpellDesc desc in aRefinings ) {
				// Every queued unit moves to the stock and counts in the history, as if it had
				// finished on time.
				AddSpell( aStocked, desc.spell_id, desc.num );

				//History counter.
				AddHistoryCreationCount( desc.spell_id, (uint)desc.num );
			}
			aRefinings.Clear();
			refining_start_time = Clock.instance.GetTime();
		}

		UpdateState();

		return CommandResult.Success;
	}

	//--------------------------------------------------------------

	public override List< SpellDesc > GetRefiningSpells()
	{
		// A new list but the same SpellDesc objects, so changing an entry's num changes the queue.
		return new List<SpellDesc>( aRefinings );
	}

	public override int GetRefiningSpellLeftTime()
	{
		// Stays 0 when the queue is empty, when the time went backwards, or when the head has no
		// master entry.
		int time_left = 0;
		if( aRefinings.Count > 0 ) {
			int time_refining = Span( refining_start_time, Clock.instance.GetTime() );
			if( time_refining >= 0 ) {
				SpellDesc target = aRefinings[0];
				SpellMaster spell_master = Worker.WorkerMasterData.instance.spellMaster[target.spell_id];
				if( spell_master != null ) {
					time_left = (int)(spell_master.refining_time - time_refining);
				}
			}
		}

		return time_left;
	}

	public int GetRefiningSpellLeftTime( int spell_id )
	{
		int time_left = 0;
		if( aRefinings.Count > 0 ) {
			int time_refining = Span( refining_start_time, Clock.instance.GetTime() );
			if( time_refining >= 0 ) {
				// Measures against refining_start_time, which belongs to the head, whatever
				// position the matching entry holds.
				foreach( SpellDesc desc in aRefinings ) {
					if( desc.spell_id == spell_id ) {
						SpellMaster spell_master = Worker.WorkerMasterData.instance.spellMaster[desc.spell_id];
						if( spell_master != null ) {
							time_left = (int)(spell_master.refining_time - time_refining);
						}
					}
				}
			}
		}

		return time_left;
	}

	public float GetNormalizedRefiningTime()
	{
		if(aRefinings.Count > 0)
		{
			BrisanixLogicSpellInfo spell = LogicDataBase.instance.GetSpellInfo(aRefinings[0].spell_id);
			return Utility.GetNormalizedTime(GetRefiningSpellLeftTime(), spell.refining_time);
		}
		return 0f;
	}

	/// <summary>
	/// The head's remaining time plus full refining_time for every other queued unit. Example: head
	/// A with 3 units at 60 each and 20 elapsed gives 40 + 2*60 = 160; a following B with 2 units
	/// at 30 makes it 220.
	/// </summary>
	public override int GetTotalRefiningSpellLeftTime()
	{
		int time_left = GetRefiningSpellLeftTime();

		for( int i = 0; i < aRefinings.Count; i++ ) {
			SpellDesc spell_desc = aRefinings[i];
			// One unit of the head is already counted by GetRefiningSpellLeftTime.
			int num = (i == 0) ? spell_desc.num - 1 : spell_desc.num;
			SpellMaster spell_master = Worker.WorkerMasterData.instance.spellMaster[spell_desc.spell_id];
			time_left += (int)(spell_master.refining_time) * num;
		}

		return time_left;
	}

	public override List< SpellDesc > GetStockedSpells()
	{
		return new List<SpellDesc>( aStocked );
	}

	public override long GetRefiningSpellStartTime()
	{
		return refining_start_time;
	}

	public override void SetRefiningSpellStartTime( long time )
	{
		refining_start_time = time;
	}

	public override void SetSpellList( ListType type, SpellDesc[] spells )
	{
		List<SpellDesc> aSpells = (type == ListType.Stocked) ? aStocked : aRefinings;
		// Appends without merging or clearing, so the same spell_id can end up in two entries.
		aSpells.AddRange( spells );
	}

	//------------------------------------------------------------------------------------------

	public virtual bool HasCreateLv(int spellID)
	{
		return false;
	}
	
	/// <summary>
	/// 呪文工房に空きが有るかどうか
	/// </summary>
	public virtual bool HasCapacity()
	{
		//精製中も保管庫に出現するので、空きがあるかどうかで判定する。
		int	cnt = aRefinings.Sum( desc => desc.num ) + aStocked.Sum( desc => desc.num );
		
		//+1する理由は、現在の数は製作が終了していない可能性があるため。
		if(capacity >= cnt + 1)
		{
			return true;
		}
		
		return false;
	}

	public bool CheckQuickFinish( out Cost cost )
	{
		if( aRefinings.Count <= 0 ) {
			cost = new Cost( ResourceType.Gem, 0 );
			return false;
		}

		// Here the unit count only has to fit within capacity, without the extra slot HasCapacity
		// requires.
		int need_capacity = aStocked.Sum( desc => desc.num ) + aRefinings.Sum( desc => desc.num );
		// Only the units already counted must fit; Gem 0 is returned as the cost whenever the
		// check fails.
		if( capacity >= need_capacity ) {
			cost = GetQuickFinishCost( Clock.instance.GetTime() );
			if( Singleton<LogicResource>.instance.HasResource( cost ) ) {
				return true;
			}
			return false;
		}

		cost = new Cost( ResourceType.Gem, 0 );
		return false;
	}

	//------------------------------------------------------------------------------------------

	protected void UpdateState()
	{
		if( aRefinings.Count > 0 ) {
			state = State.Rifining;
		} else {
			state = State.Waiting;
		}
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
				menus.Add(1); //カタログ
				menus.Add(10); //呪文精製
				break;
			}
			return menus.ToArray();
		}
		return GetDefaultActiveMenus(modeNo);
	}

	public void AddHistoryCreationCount( int spell_id, uint num )
	{
		if( history == null ) {
			history = new Dictionary<int, HistoryDesc>();
		}

		HistoryDesc desc = null;
		// An entry stored as null is treated as missing and replaced.
		if( history.TryGetValue( spell_id, out desc ) && desc != null ) {
			desc.num += num;
		} else {
			history.Remove( spell_id );
			
			desc = new HistoryDesc();
			desc.id = spell_id;
			desc.num = num;
			history.Add( spell_id, desc );
		}
	}

	public uint GetHistoryCreationCount( int spell_id )
	{
		if( history == null ) {
			return 0;
		}

		HistoryDesc desc = null;
		if( !history.TryGetValue( spell_id, out desc ) || desc == null ) {
			return 0;
		}

		return desc.num;
	}

	public override void RestoreSpellFactory(GameServer.Protocol.UserUnitsList.Spells spells)
	{
		//呪文精製開始時刻.
		refining_start_time = spells.refining_start_time;
		
		//完成した呪文.
		SpellDesc[] aStock = new SpellDesc[spells.stocked.Length];
		for(int i=0; i<aStock.Length; ++i)
		{
			aStock[i] = new SpellDesc(spells.stocked[i].spell_id, spells.stocked[i].num);
		}
		SetSpellList(LogicUSpellFactories.ListType.Stocked, aStock);
		
		//精製中の呪文.
		SpellDesc[] aRefining = new SpellDesc[spells.refinings.Length];
		for(int i=0; i<aRefining.Length; ++i)
		{
			aRefining[i] = new SpellDesc(spells.refinings[i].spell_id, spells.refinings[i].num);
		}
		SetSpellList(LogicUSpellFactories.ListType.Refining, aRefining);

		if(spells.history != null)
		{
			if( history == null ) {
				history = new Dictionary<int, HistoryDesc>();
			}
			
			foreach ( var v in spells.history) {
				HistoryDesc desc = null;
				
				if( history.TryGetValue( v.spell_id, out desc ))
				{
					// The server count overwrites the local count; it is not added to it.
					desc.num = v.num;
				} else {
					desc = new HistoryDesc();
					desc.id = v.spell_id;
					desc.num = v.num;
					history.Add( desc.id, desc );
				}
			}
		}
	}

	public override UnitProgressState GetProgressState(bool isFirstGet)
	{
		if(aRefinings.Count > 0)
		{
			BrisanixLogicSpellInfo info = LogicDataBase.instance.GetSpellInfo(aRefinings[0].spell_id);
			int remainingTime = GetRefiningSpellLeftTime();
	
			// A finished or empty head reports null and clears oldProgressState.
			if(remainingTime > 0)
			{
				UnitProgressState res = new UnitProgressState();
				res.id = info.spell_id;
				res.workTime = info.refining_time;
				res.remainingTime = GetRefiningSpellLeftTime();

				// && binds tighter than ||: the sprite is sent on the first call, or when a
				// previous state exists and its spell differs.
				if(isFirstGet || oldProgressState != null && oldProgressState.id != res.id)
				{
					res.atlas = info.atlas;
					res.spriteName = info.sprite_name;
				}
				
				res.normalizedTime = Utility.GetNormalizedTime(res.remainingTime,res.workTime);
				
				oldProgressState = res;
				return res;
			}
		}
		oldProgressState = null;
		return null;
	}

	public QuickFinishState GetQuickFinishState(long time)
	{
		UpdateUnit( Clock.instance.GetTime() );

		//もういちど排他判定.
		if( aRefinings.Count <= 0 ) {
			return QuickFinishState.AlreadyFinished;
		}

		Cost cost = GetQuickFinishCost(time);
		if( !Singleton<LogicResource>.instance.HasResource(cost) ) {
			return QuickFinishState.NotEnoughGem;
		}

		return QuickFinishState.OK;
	}

	public Cost GetQuickFinishCost(long time)
	{
		// Priced from the total remaining time of the whole queue, taken at the current clock.
		long gem = GemCostCalculator.Get( GemCostCalculator.TableType.Time, GetTotalRefiningSpellLeftTime() );
		Cost cost = new Cost( ResourceType.Gem, gem );
		return cost;
	}
}
}	// namespace TALDAREN.Logic
