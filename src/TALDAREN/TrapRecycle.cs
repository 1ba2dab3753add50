/*
 * Static helpers over all trap units: check whether any trap is in use, recycle each used one, and
 * total their cost in gold. A null unit list means no recycle and zero cost.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

namespace TALDAREN
{
	public class TrapRecycle
	{
		const ResourceType CostType = ResourceType.Gold;

		public static bool CanAllRecycle()
		{
			var logicList = LogicUnitDataHelper.FindAll( BrisanixBuildingTypes.Traps );

			if( logicList == null )
			    return false;

			var useTrap = logicList.Find( (logic) => { return logic.isUsed == true; });
			if( useTrap != null )
			    return true;

			return false;
		}

		public static void AllRecycle()
		{
			var logicList = LogicUnitDataHelper.FindAll( BrisanixBuildingTypes.Traps );

			if( logicList == null )
			    return ;

			foreach( var item in logicList )
			{
				if( item.isUsed )
				    item.Recycle();
			}
		}

		public static Cost CalcAllRecycleCost()
		{
			long cost = 0;
			var logicList = LogicUnitDataHelper.FindAll( BrisanixBuildingTypes.Traps );

			if( logicList == null )
			    return new Cost();


			foreach( var item in logicList )
			{
				// Example: used traps with rearmCost values 100 and 250 and an unused one with 400
				// give a Gold cost of 350.
				if( item.isUsed) 
				    cost += item.rearmCost.value;
			}

			return new Cost( CostType , cost );
		}
	}
}
