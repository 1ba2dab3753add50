/*
 * Tracks trap unit IDs in a singleton and runs bulk operations on them. Each bulk method fetches
 * every registered unit from LogicDataBase on each call. Only traps marked used are checked,
 * rearmed or charged for. SetCheatsBreaking marks every registered trap as used.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

namespace TALDAREN
{
	public class TrapManager : SingletonMonoBehaviour<TrapManager>
	{
		public class TrapDesc
		{
			public int unitId;

			public TrapDesc(){}
			public TrapDesc(int unitId)
			{
				this.unitId = unitId;
			}
		}

		//罠のリストの登録をします。
		Dictionary<string, TrapDesc> trapList = new Dictionary<string, TrapDesc>();
		//再装填のコストタイプ
		ResourceType rearmCostType = ResourceType.Gold;

		/// <summary>
		/// 罠のリストの登録をします。
		/// </summary>
		/// <param name="unitId">罠のユニットID</param>
		public void Register( int unitId )
		{
			TrapDesc trap = new TrapDesc();
			trap.unitId = unitId;
			// Keys are the unit ID as a string, so registering the same ID again is ignored.
			if ( !trapList.ContainsKey( unitId.ToString() ) )
			{
				trapList.Add( unitId.ToString(), trap );
			}
		}

		/// <summary>
		/// トラップが再装填できるかの判定
		/// </summary>
		/// <returns>判定</returns>
		public bool IsAllRecycle()
		{
			// Returns true at the first used trap, and returns false when no trap is used or none
			// are registered.
			foreach( TrapDesc desc in trapList.Values )
			{
				LogicUnit unit = LogicDataBase.instance.GetUnitObject( desc.unitId );
				if( unit.isUsed == true )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// トラップを一括再装填します。
		/// </summary>
		public void SetAllRecycle()
		{
			foreach( TrapDesc desc in trapList.Values )
			{
				LogicUnit unit = LogicDataBase.instance.GetUnitObject( desc.unitId );
				if( unit.isUsed == true )
				{
					unit.Recycle();
				}
			}
		}

		/// <summary>
		/// トラップを一括再装填にかかるコストを返す
		/// </summary>
		/// <returns>コスト</returns>
		public Cost AllRecycleCost()
		{
			long res = 0;

			foreach( TrapDesc desc in trapList.Values )
			{
				LogicUnit unit = LogicDataBase.instance.GetUnitObject( desc.unitId );
				if( unit.isUsed == true )
				{
					// For example, two used traps with rearm costs of 100 and 250 give Cost(Gold,
					// 350). The total always uses rearmCostType, whatever type each unit's own
					// cost has.
					res = res + unit.rearmCost.value;
				}
			}
			return new Cost( rearmCostType, res );
		}
		
		/// <summary>
		/// 登録されている全てのTrapを使用済み状態にする
		/// </summary>
		public void SetCheatsBreaking()
		{
			foreach( TrapDesc desc in trapList.Values )
			{
				LogicUnit unit = LogicDataBase.instance.GetUnitObject( desc.unitId );
				// Marks each registered trap as used whatever its current state, so the recycle
				// methods then act on all of them.
				unit.isUsed = true;
			}
		}
	}
}
