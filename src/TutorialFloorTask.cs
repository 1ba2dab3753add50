/*
 * Runs a tutorial floor-edit task through a YmFsm. Start enters SetupBuildMode, which on its first
 * tick enables the floor controller, creates unit models and moves to WaitBuildAction. The
 * ApplyBuild state starts a coroutine that sends a floor-create request and, after the reply,
 * moves to WaitEditAction or Error. Save moves to Close; Close and Error both pass on to End,
 * which sets isDone.
 */
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using GameServer.Protocol;
using UnityEngine;

public class TutorialFloorTask : EditFloorTaskBase
{
	public enum State
	{
		Wait,
		SetupBuildMode,
		WaitBuildAction,
		ApplyBuild,
		WaitEditAction,
		Close,
		Error,
		End,
	}

	/// <summary>
	/// Supplies the id, pattern and grid position for the create request, so it must be set before
	/// the ApplyBuild state is entered.
	/// </summary>
	private FloorDesc newFloorDesc;

	public State state
	{
		get
		{
			return fsm.currentState;
		}
	}

	protected YmFsm<State> fsm = new YmFsm<State>();

	public TutorialFloorTask()
	{
		// State
		{
			fsm.RegisterState(State.Wait, WaitCallback);
			fsm.RegisterState(State.SetupBuildMode, SetupBuildModeCallback);
			fsm.RegisterState(State.WaitBuildAction, WaitBuildActionCallback);
			fsm.RegisterState(State.ApplyBuild, ApplyBuildCallback);
			fsm.RegisterState(State.WaitEditAction, WaitEditActionCallback);
			fsm.RegisterState(State.Close, CloseCallback);
			fsm.RegisterState(State.Error, ErrorCallback);
			fsm.RegisterState(State.End, EndCallback);
		}
	}

	public override void Start()
	{
		base.Start();
		_nextProcess = EditFloorMode.None;
		fsm.nextState = State.SetupBuildMode;
	}

	/// <summary>
	/// Only the state machine is ticked; base.Update is not called.
	/// </summary>
	public override void Update()
	{
		fsm.Update();
	}

	private void WaitCallback()
	{

	}

	private void SetupBuildModeCallback()
	{
		// isStateChanged is true only on the first tick after a transition, so this setup runs
		// once per entry.
		if (fsm.isStateChanged)
		{
			FloorController.instance.isDisabel = false;

			// キャラ、ユニットモデルの作成
			EditFloorProcess.instance.CreateUnitModel();

			// 切替
			fsm.nextState = State.WaitBuildAction;
		}
	}

	private void WaitBuildActionCallback()
	{

	}

	private void ApplyBuildCallback()
	{
		if (fsm.isStateChanged)
		{
			// The coroutine runs on EditFloorProcess.instance and stops if that object is disabled
			// or destroyed.
			EditFloorProcess.instance.StartCoroutine(ApplyBuildCoroutine());
		}
	}

	private void WaitEditActionCallback()
	{

	}

	private void CloseCallback()
	{
		if (fsm.isStateChanged)
		{
			fsm.nextState = State.End;
		}
	}

	private void ErrorCallback()
	{
		if (fsm.isStateChanged)
		{
			fsm.nextState = State.End;
		}
	}

	private void EndCallback()
	{
		isDone = true;
	}

	private IEnumerator ApplyBuildCoroutine()
	{
		// ここでやる作業としては
		// 頭にローディングを出し、ネットに送信し終わるのを待つ。
		// ネットに反映し終わったら終わり
		GameSystemManager.instance.StartLoadSpinner();
		// Yielding one frame lets the spinner appear before the request is sent.
		yield return null;
		// Null means the reply is still pending; the callback sets it to true or false.
		bool? isSendSuccess = null;

		UserFloorsCreate.Request request = new UserFloorsCreate.Request();

		request.user_floor_id = newFloorDesc.id;
		request.mst_floor_id = newFloorDesc.patternID;
		// place is sent as [gridX, gridZ].
		request.place = new int[] { newFloorDesc.gridX, newFloorDesc.gridZ };
		request.time = Clock.instance.GetTime();

		BrisanixServiceManager.service.gsConnection.UserFloorsCreate(request,
			(response, error) =>
			{
				if (error == AsyncRequestError.Success)
				{
					isSendSuccess = true;
				}
				else
				{
					isSendSuccess = false;
				}
			});

		// There is no timeout; the loop waits until the callback runs.
		while (!isSendSuccess.HasValue)
		{
			yield return null;
		}

		FloorManager.instance.RefreshAllGate();
		GameSystemManager.instance.StopLoadSpinner();

		// A failed send moves the task to Error, which passes on to End so isDone is set.
		fsm.nextState = isSendSuccess.Value ? State.WaitEditAction : State.Error;
	}

	public void ApplyBuild(FloorDesc desc)
	{
	}

	public void Save()
	{
		fsm.nextState = State.Close;
	}
}
