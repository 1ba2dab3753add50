/*
 * Builds the room of the user in viewRoomTargetUserId. The start coroutine fetches the player
 * status, then the unit list, and each request waits by polling a flag its callback sets. A good
 * unit list replaces the logic database's units and floors. The floors are then loaded, the
 * scene's units are cleared and rebuilt from every logic unit, and the UI is refreshed only when
 * the status arrived.
 */
using System;
using System.Collections;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;

/// <summary>
/// ルームを見る: 指定したユーザー (空なら自分) の状態と施設一覧を取得し、施設を配置する
/// </summary>
public class ViewRoomSceneManager : MonoBehaviour
{
	/// <summary>
	/// ViewRoom シーン: GameInfoBrisanix.viewRoomTargetUserId のユーザーの状態と施設を取得し、ルームを作る
	/// </summary>
	IEnumerator Start()
	{
		NGUIBridge.CacheMainPanel();
		string userID = GameInfoBrisanix.instance.viewRoomTargetUserId;
		BrisanixLogicPlayerData player = null;
		// The status comes first. player stays null on error, which skips the UI refresh at the
		// end.
		yield return StartCoroutine(RequestPlayersStatus(userID, (_player, err) => player = _player));
		yield return StartCoroutine(RequestUserUnitList(userID, (response, err) =>
		{
			// On error the logic database is left as it was, and the loop below places whatever
			// units it already holds.
			if (err == AsyncRequestError.None)
			{
				LogicDataBase.instance.ClearUnitObjectHash();
				SingletonMonoBehaviour<FloorManager>.instance.InitializeFromServerData(response, false);
				BrisanixLogicUnitFactory.instance.RestoreUnit(response);
			}
		}));
		SingletonMonoBehaviour<FloorManager>.instance.Load(-1);
		UnitManager.instance.DeleteAllUnit();
		foreach (LogicUnit unit in LogicDataBase.instance.GetAllUnit())
		{
			CreateUnit(unit);
		}
		if (player != null)
		{
			SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefresEditRoomInitialized(userID, player);
		}
	}

	/// <summary>
	/// ユーザーの状態を取得する。失敗した時の player は null
	/// </summary>
	public static IEnumerator RequestPlayersStatus(string userID, Action<BrisanixLogicPlayerData, AsyncRequestError> callback)
	{
		bool finished = false;
		var request = new PlayersStatus.Request();
		request.target_user_id = userID;
		BrisanixServiceManager.service.gsConnection.PlayersStatus(request, (response, err) =>
		{
			BrisanixLogicPlayerData player = null;
			if (err == AsyncRequestError.None)
			{
				player = new BrisanixLogicPlayerData();
				player.SetPlayerData(response);
			}
			// The flag is set before the callback runs, so the wait loop ends on the next frame
			// after the server answers.
			finished = true;
			callback(player, err);
		});
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// ユーザーの施設一覧を取得する
	/// </summary>
	public static IEnumerator RequestUserUnitList(string userID, Action<UserUnitsList.Response, AsyncRequestError> callback)
	{
		bool finished = false;
		var request = new UserUnitsList.Request();
		request.target_user_id = userID;
		BrisanixServiceManager.service.gsConnection.UserUnitsList(request, (response, err) =>
		{
			finished = true;
			callback(response, err);
		});
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// ロジックの施設をシーンに配置する
	/// </summary>
	public static GameObject CreateUnit(LogicUnit unit)
	{
		// The scene object takes its id, type, cell, level and direction from the logic unit, and
		// SetLogic then links the two.
		GameObject obj = UnitManager.instance.CreateAndMove(new UnitManager.Desc { unitID = unit.unitID, unitType = unit.unitType, x = unit.x, z = unit.z, lv = unit.level, direction = unit.direction });
		obj.GetComponent<Unit>().SetLogic(unit);
		return obj;
	}
}
