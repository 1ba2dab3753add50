/*
 * Tracks quest progress against the worker master data and reports achieved quests to the game
 * server. Start loads each quest's state into questStates. Each GetCompleteID method handles one
 * kind of game event: it either compares a current value with each quest's condition
 * (FindComplete) or adds one to its progress (CountUp), and returns the achieved IDs in ascending
 * order. CheckClearQuest sends those IDs one at a time; each accepted ID is marked Complete
 * locally and added to the cached clear list. GetRecommendQuestId reads the same state cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using Worker;

/// <summary>
/// クエストの達成管理。ゲーム内の出来事ごとに達成したクエストIDを求め (GetCompleteID_QuestTypeXXX)、
/// サーバーに達成を送る (CheckClearQuest)。クエストの状態とクリア済みリストをキャッシュする。
/// </summary>
public class BrisanixQuestManager : SingletonMonoBehaviour<BrisanixQuestManager>
{
	/// <summary>
	/// おすすめクエスト (吹き出しに出すクエスト)
	/// </summary>
	public class RecommendQuest
	{
		public uint quest_id;
		public QuestsList.QuestState state;
	}

	/// <summary>クリア済みクエストIDのキャッシュ</summary>
	public QuestsClearList.Response cachedClearResponce;

	// クエストIDごとの状態と進捗 (QuestsList の結果に達成を反映したもの)
	private Dictionary<uint, QuestsList.Quest> questStates = new Dictionary<uint, QuestsList.Quest>();

	/// <summary>
	/// Unity runs this Start as a coroutine, so the list request begins when the object starts.
	/// </summary>
	IEnumerator Start()
	{
		yield return StartCoroutine(RequestQuestListCoroutine());
	}

	/// <summary>
	/// クエストの状態一覧を取得してキャッシュする
	/// </summary>
	private IEnumerator RequestQuestListCoroutine()
	{
		// The reply callback sets finish whether or not it failed, and the loop below waits for it
		// one frame at a time.
		bool finish = false;
		var request = new QuestsList.Request();
		request.time = Clock.instance.GetTime();
		BrisanixServiceManager.service.gsConnection.QuestsList(request, (response, err) =>
		{
			finish = true;
			// A missing response or quest array keeps the old cache. A successful reply replaces
			// the whole cache, including entries GetQuest created before it arrived.
			if (response != null && response.quests != null)
			{
				questStates.Clear();
				foreach (var quest in response.quests)
				{
					questStates[quest.id] = quest;
				}
			}
		});
		while (!finish) yield return null;
	}

	/// <summary>
	/// クリア済みクエストIDの一覧を取得してキャッシュする
	/// </summary>
	public IEnumerator RequestQuestClearListCoroutine(System.Action<QuestsClearList.Response> callback)
	{
		bool finish = false;
		var request = new QuestsClearList.Request();
		request.time = Clock.instance.GetTime();
		BrisanixServiceManager.service.gsConnection.QuestsClearList(request, (response, err) =>
		{
			finish = true;
			if (response != null)
			{
				// A failed request keeps the previous clear list, but the callback still gets the
				// null response.
				cachedClearResponce = response;
			}
			if (callback != null) callback(response);
		});
		while (!finish) yield return null;
	}

	/// <summary>
	/// 達成したクエストをサーバーに送る
	/// </summary>
	public void CheckClearQuest(List<uint> questIDs)
	{
		// A null or empty list starts no coroutine.
		if (questIDs == null || questIDs.Count == 0) return;
		StartCoroutine(CheckClearQuestCoroutine(questIDs));
	}

	/// <summary>
	/// 達成したクエストを1件ずつサーバーに送り、成功したものを達成済みにする
	/// </summary>
	public IEnumerator CheckClearQuestCoroutine(List<uint> questIDs)
	{
		if (questIDs == null) yield break;
		// The IDs are sent in order, and each one waits for its reply before the next goes out. A
		// rejected ID stays in Start and is not resent here.
		foreach (uint questID in questIDs)
		{
			bool finish = false;
			var request = new QuestsSuccess.Request();
			request.quest_id = questID;
			request.time = Clock.instance.GetTime();
			BrisanixServiceManager.service.gsConnection.QuestsSuccess(request, (response, err) =>
			{
				finish = true;
				if (err == AsyncRequestError.None)
				{
					SetComplete(questID);
				}
			});
			while (!finish) yield return null;
		}
	}

	private void SetComplete(uint questID)
	{
		QuestsList.Quest quest = GetQuest(questID);
		// Once the state is Complete, FindComplete and CountUp skip this quest, so later events no
		// longer return it.
		quest.state = (int)QuestsList.QuestState.Complete;
		if (cachedClearResponce != null)
		{
			// The list is extended only if the clear list was fetched and does not already hold
			// the ID, so an ID is never added twice.
			var list = new List<uint>(cachedClearResponce.list ?? new uint[0]);
			if (!list.Contains(questID))
			{
				list.Add(questID);
				cachedClearResponce.list = list.ToArray();
			}
		}
	}

	private QuestsList.Quest GetQuest(uint questID)
	{
		QuestsList.Quest quest;
		// An ID the server list did not hold gets a new entry in Start, so it counts as not yet
		// achieved.
		if (!questStates.TryGetValue(questID, out quest))
		{
			quest = new QuestsList.Quest();
			quest.id = questID;
			quest.state = (int)QuestsList.QuestState.Start;
			questStates[questID] = quest;
		}
		return quest;
	}

	/// <summary>
	/// 未達成のクエストのうち、種類と対象 (0 はどれでも) が合い、条件の値が value 以下のもの
	/// </summary>
	private List<uint> FindComplete(QuestsList.QuestType type, int targetID, int value)
	{
		var ids = new List<uint>();
		// Without master data no quest can match, so the list is empty.
		if (WorkerMasterData.instance == null || WorkerMasterData.instance.questMaster == null) return ids;
		foreach (QuestMaster master in WorkerMasterData.instance.questMaster.Values)
		{
			if (master.quest_type != (int)type) continue;
			// A master target of 0 matches any target. A call with targetID 0 matches only masters
			// whose target is also 0.
			if (master.target_id != 0 && master.target_id != targetID) continue;
			// A quest stays in Start until the server accepts it, so each later event can return
			// it again until then.
			if (GetQuest(master.id).state != (int)QuestsList.QuestState.Start) continue;
			// For example, a condition of 5 with 6 buildings of that type built passes because 5
			// <= 6.
			if (master.value <= value) ids.Add(master.id);
		}
		ids.Sort();
		return ids;
	}

	/// <summary>
	/// 回数で達成するクエスト: 未達成の該当クエストの進捗を1進め、条件の回数に届いたもの
	/// </summary>
	private List<uint> CountUp(QuestsList.QuestType type, int targetID)
	{
		var ids = new List<uint>();
		if (WorkerMasterData.instance == null || WorkerMasterData.instance.questMaster == null) return ids;
		foreach (QuestMaster master in WorkerMasterData.instance.questMaster.Values)
		{
			if (master.quest_type != (int)type) continue;
			if (master.target_id != 0 && master.target_id != targetID) continue;
			QuestsList.Quest quest = GetQuest(master.id);
			if (quest.state != (int)QuestsList.QuestState.Start) continue;
			// Progress rises only on Start quests. With a condition of 3, progress going from 2 to
			// 3 returns the quest, and it is returned again on each later event until it is marked
			// Complete.
			quest.progress++;
			if (quest.progress >= master.value) ids.Add(master.id);
		}
		ids.Sort();
		return ids;
	}

	/// <summary>建造物の配置数</summary>
	public List<uint> GetCompleteID_QuestType001(int unitType)
	{
		// The value compared is the total number of buildings built of this unit type.
		return FindComplete(QuestsList.QuestType.BuildingCount, unitType, LogicUnitUtility.instance.GetTotalBuiltNum(unitType));
	}

	/// <summary>建造物のレベル</summary>
	public List<uint> GetCompleteID_QuestType002(int unitType, int level)
	{
		return FindComplete(QuestsList.QuestType.BuildingLevel, unitType, level);
	}

	/// <summary>モンスター召喚の回数</summary>
	public List<uint> GetCompleteID_QuestType003(int monsterID)
	{
		return CountUp(QuestsList.QuestType.MonsterSummoning, monsterID);
	}

	/// <summary>モンスターの最大レベル</summary>
	public List<uint> GetCompleteID_QuestType004(int monsterID, int level)
	{
		return FindComplete(QuestsList.QuestType.MonsterLevel, monsterID, level);
	}

	/// <summary>魔法作成回数</summary>
	public List<uint> GetCompleteID_QuestType005(int spellID)
	{
		return CountUp(QuestsList.QuestType.MagicCreation, spellID);
	}

	/// <summary>魔法のレベル</summary>
	public List<uint> GetCompleteID_QuestType006(int spellID, int level)
	{
		return FindComplete(QuestsList.QuestType.MagicLevel, spellID, level);
	}

	/// <summary>装備コストのレベル</summary>
	public List<uint> GetCompleteID_QuestType007(int equipmentCostLv)
	{
		return FindComplete(QuestsList.QuestType.EquipmentCost, 0, equipmentCostLv);
	}

	/// <summary>アクティブスキルの解放</summary>
	public List<uint> GetCompleteID_QuestType008()
	{
		return CountUp(QuestsList.QuestType.ActiveSkillUnlock, 0);
	}

	/// <summary>パッシブスキルの解放</summary>
	public List<uint> GetCompleteID_QuestType009()
	{
		return CountUp(QuestsList.QuestType.PassiveSkillUnlock, 0);
	}

	/// <summary>ジョブをマスターする</summary>
	public List<uint> GetCompleteID_QuestType010(int jobID)
	{
		// A value of 0 means only conditions of 0 or less pass, so the event itself completes the
		// quest.
		return FindComplete(QuestsList.QuestType.JobMaster, jobID, 0);
	}

	/// <summary>アクティブスキルの数</summary>
	public List<uint> GetCompleteID_QuestType011()
	{
		return CountUp(QuestsList.QuestType.ActiveSkillCount, 0);
	}

	/// <summary>ジョブを解放する</summary>
	public List<uint> GetCompleteID_QuestType012()
	{
		return CountUp(QuestsList.QuestType.JobUnlock, 0);
	}

	/// <summary>装備の鍛冶 (ティア)</summary>
	public List<uint> GetCompleteID_QuestType013(int tier)
	{
		return FindComplete(QuestsList.QuestType.EquipmentForging, 0, tier);
	}

	/// <summary>装飾品の鍛冶</summary>
	public List<uint> GetCompleteID_QuestType014()
	{
		return CountUp(QuestsList.QuestType.AccessoryForging, 0);
	}

	/// <summary>ボーナス値付きの鍛冶</summary>
	public List<uint> GetCompleteID_QuestType015()
	{
		return CountUp(QuestsList.QuestType.EquipmentBonusForging, 0);
	}

	/// <summary>協力戦に挑戦する</summary>
	public List<uint> GetCompleteID_QuestType019()
	{
		return CountUp(QuestsList.QuestType.BattleCOOPTrying, 0);
	}

	/// <summary>1人用戦闘に挑戦する</summary>
	public List<uint> GetCompleteID_QuestType021()
	{
		return CountUp(QuestsList.QuestType.BattleSingleTrying, 0);
	}

	/// <summary>防衛装備を設定する</summary>
	public List<uint> GetCompleteID_QuestType027(int slotID)
	{
		return FindComplete(QuestsList.QuestType.DefenseEquipmentSetting, slotID, 0);
	}

	/// <summary>リプレイを再生する</summary>
	public List<uint> GetCompleteID_QuestType028()
	{
		return CountUp(QuestsList.QuestType.Replay, 0);
	}

	/// <summary>床を配置する (フロア番号)</summary>
	public List<uint> GetCompleteID_QuestType029(int floorNum)
	{
		return FindComplete(QuestsList.QuestType.BuildingFloor, 0, floorNum);
	}

	/// <summary>
	/// おすすめクエスト: 報酬未受け取りの達成済みクエスト、なければ未達成のクエストのうちIDの小さいもの。
	/// どちらもなければ Received を返す
	/// </summary>
	public RecommendQuest GetRecommendQuestId()
	{
		var result = new RecommendQuest();
		// With nothing found, the result keeps state Received and a quest_id of 0.
		result.state = QuestsList.QuestState.Received;
		if (WorkerMasterData.instance == null || WorkerMasterData.instance.questMaster == null) return result;
		var ids = new List<uint>();
		foreach (QuestMaster master in WorkerMasterData.instance.questMaster.Values)
		{
			ids.Add(master.id);
		}
		ids.Sort();
		// Every Complete quest is checked before any Start quest, each in ascending ID order. For
		// example, quest 3 in Start and quest 7 in Complete return 7 as Complete.
		foreach (var state in new[] { QuestsList.QuestState.Complete, QuestsList.QuestState.Start })
		{
			foreach (uint id in ids)
			{
				if (GetQuest(id).state == (int)state)
				{
					result.quest_id = id;
					result.state = state;
					return result;
				}
			}
		}
		return result;
	}
}
