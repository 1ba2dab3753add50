/*
 * Clears the LogicGrid singleton first, then the LogicDataBase singleton, in one call.
 */
using UnityEngine;

namespace TALDAREN.Logic
{
	//-------------------------------------
	//  ゲームのロジック周りの処理.
	//-------------------------------------
	public class LogicUtil
	{
		public static void ClearAll()
		{
			LogicGrid.instance.ClearAll ();
			LogicDataBase.instance.Clear();
		}
	}
}
