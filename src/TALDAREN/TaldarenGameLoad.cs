using UnityEngine;
using System.Collections;

namespace TALDAREN
{
	/// <summary>
	/// Game load.
	/// </summary>
	// ゲーム起動時ロードを行う
	public class TaldarenGameLoad : GameDataLoaderBase
	{
		/// <summary>
		/// Gets the user unit list.
		/// </summary>
		/// <returns>The user unit list.</returns>
		public IEnumerator GetUserUnitList()
		{
			yield break;
		}

		/// <summary>
		/// Gets the player status.
		/// </summary>
		/// <returns>The player status.</returns>
		public IEnumerator GetPlayerStatus()
		{
			yield break;
		}
		
		/// <summary>
		/// Gets the master data.
		/// </summary>
		/// <returns>The master data.</returns>
		public IEnumerator GetMasterData()
		{
			yield break;
		}
	}
}
