/*
 * Runs game commands one at a time, in the order they were queued, applies each one to the local
 * logic, and only then sends it to the server. Each public command method builds a LogicCommand
 * with its args and wraps it in a Worker whose commandAction calls the matching LogicUnit method,
 * then yields on Exec. Exec adds the worker to the shared queue and waits each frame until Update
 * has started it. Update starts the next worker only after the previous one's Close has set
 * isDone. If a command fails locally or on the server, a reboot dialog clears the queue and
 * returns to the title scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Brisanix;
using Brisanix.Logic;
using TALDAREN;
using TALDAREN.Logic;

public class BrisanixCommandManager : SingletonMonoBehaviour<BrisanixCommandManager>
{
	/// <summary>
	/// One queued command: the LogicCommand to send, the local logic to run, and flags that Update
	/// and Exec poll to move the worker from queued, to logic finished, to closed.
	/// </summary>
	public class Worker
	{
		public LogicCommand command;
		public Func<CommandResult> commandAction;
		/// <summary>
		/// Stays Failed until Start assigns a result, so Exec never reads this value before
		/// isLogicFinished is true.
		/// </summary>
		public CommandResult logicCommandResult = CommandResult.Failed;
		public bool useSendServer = true;  // デフォルトはサーバー送信するようにしておく、サーバー送信しない場合　Falseをセットする

		/// <summary>
		/// May be null, as in Moves and CollectGraves; then the Broken check in Start is skipped.
		/// </summary>
		private LogicUnit logicUnit;

		public Worker(LogicUnit logicUnit, LogicCommand command)
		{
			isDone = false;
			isLogicFinished = false;
			this.logicUnit = logicUnit;
			this.command = command;
		}

		public bool isDone { get; set; }

		public bool isLogicFinished { get; set; }

		/// <summary>
		/// Called from Update on the main thread. It runs commandAction synchronously, so the local
		/// result is known before isLogicFinished is set in the same call.
		/// </summary>
		public void Start()
		{
			if (logicUnit != null)
			{
				// A broken unit never runs its action. Exec treats AlreadyFinished as a handled
				// outcome: it shows a message and reports success locally, and nothing is sent to
				// the server.
				if (logicUnit.status == LogicUnitStatus.Broken)
				{
					logicCommandResult = CommandResult.AlreadyFinished;
				}
				else
				{
					logicCommandResult = commandAction();
				}
			}
			else
			{
				logicCommandResult = commandAction();
			}
			isLogicFinished = true;
		}

		/// <summary>
		/// Setting isDone lets Update remove this worker from the queue and start the next one.
		/// Until Close is called, every later command waits.
		/// </summary>
		public void Close()
		{
			isDone = true;
			// 参照保持しているのでnullを代入
			commandAction = null;
		}
	}

	// ---------------------------------------------------------------

	private Worker currentWorker = null;
	/// <summary>
	/// The head of the list is the worker that is running. A worker stays in the list until Update
	/// sees isDone, so WaitForEmptyQueue also counts the running worker.
	/// </summary>
	private List<Worker> commandQueueList = new List<Worker>();

	// --------------------------------------------------------------------

	private void Awake()
	{
		this.currentWorker = null;
	}

	/// <summary>
	/// Runs at most one transition per frame. When the current worker is done, it is removed and
	/// the next head starts in the same frame, so queued commands run back to back without an idle
	/// frame.
	/// </summary>
	private void Update()
	{
		if (this.currentWorker != null)
		{
			if (this.currentWorker.isDone)
			{
				// Removal is by reference. The current worker is always the head, because workers
				// are only appended and only the head is ever started.
				this.commandQueueList.Remove(this.currentWorker);
				this.currentWorker = null;
				if (this.commandQueueList.Count > 0)
				{
					this.currentWorker = this.commandQueueList[0];
					this.currentWorker.Start();
				}
			}
		}
		else
		{
			// Handles the first command after the queue was idle, or after Abort, which nulls
			// currentWorker without leaving a done worker behind.
			if (this.commandQueueList.Count > 0)
			{
				this.currentWorker = this.commandQueueList[0];
				this.currentWorker.Start();
			}
		}
	}

	// ---------------------------------------------------------------------

	private IEnumerator Exec(Worker worker, Action<bool> localResultCallback, Action<bool> serverResultCallback)
	{
		// Adding the worker is all Exec does to get it run. Update picks it up on a later frame,
		// so the poll below waits at least until the next Update.
		this.commandQueueList.Add(worker);

		while (!worker.isLogicFinished) yield return null;

		// localResultCallback is only ever called with true. On Failed it is not called at all,
		// and the worker is not closed. The queue stays blocked until the error dialog's button
		// runs Abort.
		switch (worker.logicCommandResult)
		{
			case CommandResult.Success:
				{
					// SendServer runs synchronously up to its first yield, so the command is
					// already being sent before Close lets the next queued worker start. Server
					// errors arrive later, through serverResultCallback and the error dialog.
					StartCoroutine(SendServer(worker,
						delegate (bool r)
						{
							if (serverResultCallback != null)
							{
								serverResultCallback(r);
							}
						}));
					// Close comes before the local callback, so code in the callback that queues
					// another command does not wait behind this worker.
					worker.Close();
					localResultCallback(true);
				}
				break;

			case CommandResult.Failed:
				StartCoroutine(ShowErrorDialog());

				break;

			case CommandResult.AlreadyFinished:
				// The dialog reuses the shared message container with the localized already-ended
				// text. Its display call is started but not awaited, so the queue moves on at
				// once.
				DialogManager.MessageDialog mdialog = new DialogManager.MessageDialog(
					"Common/BrisanixMessageDialogContainer",
					LocalizeManager.Get("Already_End_1"));
				StartCoroutine(DialogManager.instance.Exec(mdialog, 1f));
				worker.Close();
				localResultCallback(true);
				break;
		}

	}


	/// <summary>
	/// Reports the server outcome to isSuccessedCallback exactly once. A worker with useSendServer
	/// false skips the request and reports true straight away.
	/// </summary>
	private IEnumerator SendServer(Worker worker, Action<bool> isSuccessedCallback)
	{

		if (worker.useSendServer)
		{
			bool isDone = false;
			AsyncRequestError error = AsyncRequestError.None;

			// The completion delegate only records the error and sets a flag. The loop below turns
			// the asynchronous reply into a coroutine wait, checked once per frame.
			worker.command.SendServer(delegate (AsyncRequestError err)
			{
				isDone = true;
				error = err;
			});

			while (!isDone) yield return null;

			if (error != AsyncRequestError.None)
			{
				// The failure is reported to the caller before the dialog starts, so callers'
				// notification handlers skip their work when the send fails.
				isSuccessedCallback(false);

				StartCoroutine(ShowErrorDialog());
				yield break;
			}

		}

		isSuccessedCallback(true);
		yield break;
	}

	/// <summary>
	/// コマンドを破棄する
	/// </summary>
	private void Abort()
	{
		// Drops every queued worker, including any that have not started yet. Exec coroutines for
		// those workers are not stopped here.
		commandQueueList.Clear();
		currentWorker = null;
	}

	/// <summary>
	/// Shows a dialog with one button. Its handler clears the queue and loads the title scene,
	/// which is the only recovery path for both local and server failures.
	/// </summary>
	private IEnumerator ShowErrorDialog()
	{
		string title = LocalizeManager.Get("CommunicationError_TITLE");
		string message = LocalizeManager.Get("CommunicationError_HAKONIWA");
		DialogManager.DialogBase dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_001"), false);
		yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, new Action<string>((string buttonName) =>
		{
			Abort();
			BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
		})));

	}

	/// <summary>
	/// Finishes one frame after the last worker closes, because Update removes closed workers on
	/// its next run.
	/// </summary>
	public IEnumerator WaitForEmptyQueue()
	{
		while (commandQueueList.Count > 0) yield return null;
	}

	// ---------------------------------------------------------------------

	//========================================
	//コマンド
	//========================================
	public IEnumerator Build(Unit unit, Action<bool> callback)
	{
		// Only a temporary (placed but not yet built) unit is submitted. For any other unit the
		// coroutine ends without calling callback.
		if (unit.isTemporary == false) yield break;

		// The new ID is taken before the command is built. The restored logic unit, the build
		// args, the LogicCommand and, later, unit.Setup all share it.
		int newUnitID = Unit.GetNewUnitID();
		var logicUnit = BrisanixLogicUnitFactory.instance.RestoreUnit(unit.unitType, newUnitID);
		var args = new CommandBrisanixBuildArgs(unit.defaultUnit, newUnitID, unit.gridX, unit.gridZ);
		var command = new LogicCommand(newUnitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () => {
			return logicUnit.CommandBuild(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (isSuccess)
					{
						// jobnumの取得(本来の処理の流れなら、派遣前に受け渡しを行う)
						if (logicUnit.buildingTime > 0)
						{
							BuildersManager.instance.AssignBuilder(logicUnit);
						}
						unit.Setup(newUnitID);
						unit.OnConstructionStart();
						unit.UpdateUnit();
					}

					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{

                    if (isServerSuccess)
					{
						// The build-completed notification is scheduled only after the server has
						// accepted the build.
						LocalNotificationEventProcess.instance.NotificateBuildCompleted(logicUnit);
					}
				}
			));
	}

	public IEnumerator Move(Unit unit, Action<bool> callback)
	{
		// The args come from the unit's current grid position and direction, so the caller must
		// place the unit at its destination before calling Move.
		var args = new CommandBrisanixMoveArgs(unit.gridX, unit.gridZ, unit.direction);
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () => {
			return unit.logic.CommandMove(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{}
			));
	}

	/// <summary>
	/// Moves several units as one command with unit ID 0. With useSendServer false the result is
	/// kept local and SendServer reports success without sending.
	/// </summary>
	public IEnumerator Moves(Unit[] units, Action<bool> callback, bool useSendServer = true)
	{
		var args = new CommandMovesArgs(units);
		LogicCommand command = new LogicCommand(0, args);

		Worker worker = new Worker(null, command);
		worker.useSendServer = useSendServer;
		worker.commandAction = () =>
		{
			// All the units' grid cells are freed before any unit moves, so units can swap or
			// shift into each other's old cells without colliding.
			LogicGrid.instance.FreesUnitsPlace(units);
			bool isErrorOccured = false;
			for (int i = 0; i < units.Length; ++i)
			{
				// Broken units are skipped here per unit, because the worker has no single logic
				// unit for Start to check.
				if (units[i].logic.status != LogicUnitStatus.Broken)
				{
					var r = units[i].logic.CommandMoves(args, units[i]);
					if (r != CommandResult.Success)
					{
						isErrorOccured = true;
					}
				}
			}
			// Any one failure makes the whole command Failed, but moves that already succeeded
			// stay applied. The floor cost is refreshed in both cases.
			var commandResult = (isErrorOccured ? CommandResult.Failed : CommandResult.Success);
			FloorManager.instance.RefreshFloorCost();
			return commandResult;
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{ }
			));
	}

	public IEnumerator Upgrade(LogicUnit logicUnit, Action<bool> callback)
	{
		// The timestamp is taken when Upgrade is called, not when the queued worker runs, so a
		// wait in the queue does not change it.
		CommandUpgradeArgs args = new CommandUpgradeArgs(TALDAREN.Clock.instance.GetTime());
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () => {
			var r = logicUnit.CommandUpgrade(args);

			// ここでジョブＩＤ発行
			if ((r == CommandResult.Success) && (logicUnit.upgradeTime > 0))
			{
				BuildersManager.instance.AssignBuilder(logicUnit);
			}

			return r;
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					// callback is invoked without a null check, so callers must pass one.
					callback(isSuccess);
				},
				delegate (bool isServerSuccess)
				{
                    if (isServerSuccess)
					{
						LocalNotificationEventProcess.instance.NotificateUpgradeCompleted(logicUnit);
					}
				}
			));
	}

	public IEnumerator Cancel(Unit unit, Action<bool> callback = null)
	{
		CommandCancelArgs args = new CommandCancelArgs();
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () => {
			return unit.logic.CommandCancel(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
                    if (isServerSuccess)
					{
						// The cancel notification uses unit.logic as read when the server replies.
						LocalNotificationEventProcess.instance.NotificateBuildOrUpgradeCompletedCancel(unit.logic);
					}
				} 
			));
	}

	public IEnumerator QuickFinish(LogicUnit logicUnit, Action<bool> callback)
	{
		CommandQuickFinishArgs args = new CommandQuickFinishArgs(TALDAREN.Clock.instance.GetTime());
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () => {
			return logicUnit.CommandQuickFinish(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					// The sound and the level-up quest check run in the local callback. The level
					// is read after CommandQuickFinish has run, so the quest check sees the
					// finished level. callback must not be null.
					BrisanixSoundManager.se.Play(Brisanix.SE.ID_202);

					//クエスト進捗
					TALDAREN.UnitManager.instance.CallLvupQuest(logicUnit.unitType, logicUnit.level);
					callback(isSuccess);
				},
				delegate (bool isServerSuccess)
				{
                    if (isServerSuccess)
					{
						LocalNotificationEventProcess.instance.NotificateBuildOrUpgradeCompletedCancel(logicUnit);
					}
				}
			));
	}

	public IEnumerator Remove(Unit unit, Action<bool> callback)
	{
		CommandRemoveArgs args = new CommandRemoveArgs();
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () => {
			return unit.logic.CommandRemove(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					// Unitの撤去処理を開始
					unit.OnRemoveStart();
					// ここでジョブＩＤ発行
					if (unit.logic.removeTime > 0)
					{
						BuildersManager.instance.AssignBuilder(unit.logic);
					}

					callback(isSuccess);
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	public IEnumerator RemoveCancel(Unit unit, Action<bool> callback = null)
	{
		CommandRemoveCancelArgs args = new CommandRemoveCancelArgs();
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () => {
			return unit.logic.CommandRemoveCancel(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					// OnRemoveFinished runs whether or not a callback is given, returning the
					// unit's view to its normal state.
					unit.OnRemoveFinished();
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	public IEnumerator Sell(Unit unit, Action<bool> callback = null)
	{
		CommandSellArgs args = new CommandSellArgs();
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () => {
			return unit.logic.CommandSell(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate(bool isServerSuccess)
				{
				}
			));
	}

	public IEnumerator Collect(LogicUnit logicUnit, Action<bool> callback = null)
	{
		CommandCollectArgs args = new CommandCollectArgs();
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () => {
			return logicUnit.CommandCollect(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}


	public IEnumerator Boost(LogicUnit logicUnit, Action<bool> callback = null)
	{
		CommandBoostArgs args = new CommandBoostArgs();
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () => {
			return logicUnit.CommandBoost(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					// The sound plays only when a callback is supplied.
					if (callback != null)
					{
						BrisanixSoundManager.se.Play(Brisanix.SE.ID_203);
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	public IEnumerator Recycle(Unit unit, Action<bool> callback = null)
	{
		// As in Upgrade, the time is captured when the coroutine is called.
		CommandRecycleArgs args = new CommandRecycleArgs(TALDAREN.Clock.instance.GetTime());
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () =>
		{
			return unit.logic.CommandRecycle(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	public IEnumerator AllRecycle(Unit unit, Action<bool> callback = null)
	{
		CommandAllRecycleArgs args = new CommandAllRecycleArgs();
		LogicCommand command = new LogicCommand(unit.unitID, args);

		Worker worker = new Worker(unit.logic, command);
		worker.commandAction = () =>
		{
			return unit.logic.CommandAllRecycle(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	// モンスターの錬成コマンド
	public IEnumerator RefineMonster(LogicUnit logicUnit, int monsterID, Action<bool> callback = null)
	{
		CommandMonsterRefineArgs args = new CommandMonsterRefineArgs(monsterID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandRefineMonster(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	// モンスターの錬成キャンセルコマンド
	public IEnumerator RefineCancelMonster(LogicUnit logicUnit, int monsterID, Action<bool> callback = null)
	{
		CommandMonsterCancelArgs args = new CommandMonsterCancelArgs(monsterID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandRefineCancelMonster(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	// モンスターの錬成即時完了コマンド
	public IEnumerator QuickFinishRefiningMonster(LogicUnit logicUnit, Action<bool, LogicUnit.MonsterDesc[]> callback= null)
	{
		CommandMonsterQuickFinishArgs args = new CommandMonsterQuickFinishArgs();
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		// The refining list is read before the quick finish runs, so the callback receives the
		// monsters that the command completed.
		List<LogicUnit.MonsterDesc> monsters = logicUnit.GetRefiningMonsters();

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandQuickFinishMonster(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess) 
				{
					if (callback != null)
					{
						// ToArray copies the list when the callback fires, giving the caller its
						// own array.
						callback(isSuccess, monsters.ToArray());
					}
				},
				delegate (bool isServerSuccess) 
				{ 
				}
			));
	}

	// モンスター撤去コマンド
	public IEnumerator RemoveMonster(LogicUnit logicUnit, int monsterID, Action<bool> callback = null)
	{
		CommandMonsterRemoveArgs args = new CommandMonsterRemoveArgs(monsterID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandRemoveMonster(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{ 
				}
			));
	}

	// モンスター撤去(複数)コマンド
	public IEnumerator RemoveMonsters(LogicUnit logicUnit, RemoveMonsterInfo[] monsters, Action<bool> callback = null)
	{
		CommandMonstersRemoveArgs args = new CommandMonstersRemoveArgs(monsters);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandRemoveMonsters(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{
				}
			));
	}

	// 呪文の錬成コマンド
	public IEnumerator RefineSpell(LogicUnit logicUnit, int spellID, Action<bool> callback = null)
	{
		CommandSpellRefineArgs args = new CommandSpellRefineArgs(spellID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandRefineSpell(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate(bool isServerSuccess)
				{
				}
			));
	}

	// 呪文の錬成キャンセルコマンド
	public IEnumerator RefineCancelSpell(LogicUnit logicUnit, int spellID, Action<bool> callback = null)
	{
		CommandSpellCancelArgs args = new CommandSpellCancelArgs(spellID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandRefineCancelSpell(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{

                    if (isServerSuccess)
					{
						LocalNotificationEventProcess.instance.NotificateSpellCreatedCancel(spellID);
					}
				}
			));
	}

	// 呪文の錬成即時完了コマンド
	public IEnumerator RefineQuickFinishSpell(LogicUnit logicUnit, Action<bool, int[]> callback = null)
	{
		CommandSpellQuickFinishArgs args = new CommandSpellQuickFinishArgs();
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		// The spell list is captured before the command runs, for the same reason as in
		// QuickFinishRefiningMonster.
		List<LogicUnit.SpellDesc> spells = logicUnit.GetRefiningSpells();

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandQuickFinishSpell(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						// Copies the spell IDs in list order. For example, three refining spells
						// give an int[3] filled by indices 0, 1 and 2.
						int count = 0;
						int[] spellIDs = new int[spells.Count];
						foreach (var spell in spells)
						{
							spellIDs[count++] = spell.spell_id;
						}

						callback(isSuccess, spellIDs);
					}
				},
				delegate(bool isServerSuccess)
				{
					// The pending spell notifications are cancelled only when a callback was
					// passed and the server accepted the command.
					if (callback != null)
					{
						foreach (var spell in spells)
						{
							if (isServerSuccess)
							{
								LocalNotificationEventProcess.instance.NotificateSpellCreatedCancel(spell.spell_id);
							}
						}

					}
				}
			));
	}

	// US研究コマンド
	public IEnumerator UserEnhancersResearch(LogicUnit logicUnit, int researchType, int researchId, Action<bool> callback = null)
	{
		CommandEnhancersResearchArgs args = new CommandEnhancersResearchArgs(researchType, researchId);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandEnhancersResearch(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess)
				{

                    if (isServerSuccess)
					{
						LocalNotificationEventProcess.instance.NotificateEnhancersResearch(logicUnit, researchId);
					}
				}
			));
	}

	// US研究完了コマンド
	public IEnumerator UserEnhancersFinish(LogicUnit logicUnit, Action<bool, int, int> callback = null)
	{
		CommandEnhancersFinishArgs args = new CommandEnhancersFinishArgs(logicUnit.unitID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		// logicUnit must be a LogicULabo. The as cast otherwise yields null, and reading
		// researchType throws NullReferenceException before anything is queued.
		var logicLabo = logicUnit as LogicULabo;
		// The research type and ID are read before the finish command runs, so the callback and
		// the notification cancel still get them.
		int researchType = logicLabo.researchType;
		int researchId = logicLabo.researchId;

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandEnhancersFinish(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess, researchType, researchId);
					}
				},
				delegate (bool isServerSuccess)
				{

                    if (isServerSuccess)
					{
						LocalNotificationEventProcess.instance.NotificateEnhancersResearchCancel(researchId);
					}
				}
			));
	}

	/// <summary>
	/// The only command besides Moves that passes the server result to the caller, through
	/// serverCallback.
	/// </summary>
	public IEnumerator Forging(LogicUnit logicUnit, int materialID, Action<bool> callback, Action<bool> serverCallback)
	{
		CommandForgingArgs args = new CommandForgingArgs(logicUnit.unitID, materialID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandForging(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate(bool isServerSuccess)
				{
					if (serverCallback != null)
					{
						serverCallback(isServerSuccess);
					}
				}
			));
	}

	public IEnumerator ForgingQuickFinish(LogicUnit logicUnit, Action<bool> callback = null)
	{
		CommandForgingQuickFinishArgs args = new CommandForgingQuickFinishArgs(logicUnit.unitID);
		LogicCommand command = new LogicCommand(logicUnit.unitID, args);

		Worker worker = new Worker(logicUnit, command);
		worker.commandAction = () =>
		{
			return logicUnit.CommandForgingQuickFinish(args);
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate(bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess) 
				{
				}
			));
	}

	// 墓から出るコマンド
	public IEnumerator CollectGraves(Action<bool> callback = null)
	{
		CommandCollectGravesArgs args = new CommandCollectGravesArgs();
		LogicCommand command = new LogicCommand(0, args);

		Worker worker = new Worker(null, command);
		// There is no local logic to apply. The action always succeeds, so the worker only passes
		// the command to the server through the queue.
		worker.commandAction = () =>
		{
			return CommandResult.Success;
		};

		yield return StartCoroutine(
			Exec(
				worker,
				delegate (bool isSuccess)
				{
					if (callback != null)
					{
						callback(isSuccess);
					}
				},
				delegate (bool isServerSuccess) 
				{
				}
			));
	}



}
