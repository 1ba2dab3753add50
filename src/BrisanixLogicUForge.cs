/*
 * Tracks the forge's one job in currentForgingItem: null means idle, otherwise state compares the
 * clock with endTime to tell Forging from ForgingFinished. CommandForging spends a forgable
 * material to start a job. CommandForgingQuickFinish pays gems to move endTime to the command
 * time. RestoreForge rebuilds the job from server data, and after completion OnForgingFinished
 * clears it for the next one.
 */
using System;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// The forge: turns the required number of one material into a piece of equipment over the
/// material's training time.
/// </summary>
public class BrisanixLogicUForge : LogicUnit
{
	public enum State
	{
		Waiting,
		Forging,
		ForgingFinished
	}

	/// <summary>What selecting the forge does</summary>
	public enum SelectAction
	{
		None,
		StartAnimation,
		ShowEqiuipmentDialog
	}

	/// <summary>鍛造中・鍛造済みの品(なければnull)</summary>
	public ForgingItemDesc currentForgingItem;

	/// <summary>完成の演出を始めた</summary>
	public bool isFinishedAnimationWorking;

	public State state
	{
		get
		{
			if (currentForgingItem == null)
			{
				return State.Waiting;
			}
			// The job counts as finished once the clock reaches endTime, because the test is
			// strictly less-than.
			return Clock.instance.GetTime() < currentForgingItem.endTime ? State.Forging : State.ForgingFinished;
		}
	}

	/// <summary>鍛造の残り時間の割合(1から0へ)</summary>
	public float GetNormalizedRemainTime()
	{
		if (currentForgingItem == null)
			return 0;
		long remainTime = currentForgingItem.endTime - Clock.instance.GetTime();
		float totalTime = Worker.WorkerMasterData.instance.forgingMaterialMaster[currentForgingItem.materialID].training_time;
		// Remaining time over the material's full training time: 30 s left of 120 gives 0.25, and
		// an overdue job gives 0.
		return remainTime <= 0 ? 0 : remainTime / totalTime;
	}

	public override void RestoreForge(UserUnitsList.Forge forge)
	{
		// A material id of 0 from the server means the forge is empty.
		if (forge.material_id == 0)
		{
			currentForgingItem = null;
			return;
		}
		currentForgingItem = new ForgingItemDesc();
		currentForgingItem.materialID = forge.material_id;
		currentForgingItem.equipmentID = forge.equipment_id;
		currentForgingItem.endTime = forge.end_at;
		currentForgingItem.isNew = forge.is_new;
		currentForgingItem.bonusParams = forge.bonus_params;
	}

	public SelectAction GetSelectAction()
	{
		if (state != State.ForgingFinished)
		{
			return SelectAction.None;
		}
		// Gives StartAnimation until isFinishedAnimationWorking is set, then the equipment dialog;
		// CommandForging and OnForgingFinished reset the flag.
		return isFinishedAnimationWorking ? SelectAction.ShowEqiuipmentDialog : SelectAction.StartAnimation;
	}

	/// <summary>出来た装備の階層(演出の種類)</summary>
	public int GetCreatedEquipmentTier()
	{
		// Expects a current job; an unknown equipment id gives tier 0.
		EquipmentDescMaster master = Worker.WorkerMasterData.instance.GetEquipmentInfo(currentForgingItem.equipmentID);
		return master != null ? master.tier : 0;
	}

	/// <summary>残り時間をすぐ終わらせるジェム</summary>
	public Cost GetQuickFinishCost(long time)
	{
		// The remaining seconds, clamped at 0 and 0 with no job, are priced by the gem time table.
		long left = currentForgingItem != null ? Math.Max(0, currentForgingItem.endTime - time) : 0;
		return new Cost(ResourceType.Gem, GemCostCalculator.Get(GemCostCalculator.TableType.Time, left));
	}

	/// <summary>この鍛冶屋で素材の鍛造にかかる時間(秒): CommandForging が使う時間</summary>
	public int GetTrainingTime(int trainingTime)
	{
		return trainingTime;
	}

	/// <summary>出来た装備を見た</summary>
	public void OnForgingAnimationFinished()
	{
		if (currentForgingItem != null)
		{
			currentForgingItem.isNew = false;
		}
	}

	/// <summary>出来た装備を受け取った: 次の鍛造を待つ</summary>
	public void OnForgingFinished()
	{
		currentForgingItem = null;
		isFinishedAnimationWorking = false;
		UnitManager.instance.OnUnitStatusChanged(unitID);
	}

	public override CommandResult CommandForging(Brisanix.Logic.CommandForgingArgs args)
	{
		if (!PreCommandProcessing(args.time))
			return CommandResult.Failed;

		// Only an idle forge may start; a running or uncollected job blocks it.
		if (state != State.Waiting)
			return CommandResult.Failed;

		ForgingMaterialDesc material;
		if (!SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials.TryGetValue(args.materialID, out material) || !material.isForgable)
			return CommandResult.Failed;

		// The material is used only after every check has passed, before the job is recorded.
		material.Use();

		currentForgingItem = new ForgingItemDesc();
		currentForgingItem.materialID = args.materialID;
		currentForgingItem.endTime = args.time + GetTrainingTime(material.training_time);
		currentForgingItem.isNew = true;
		isFinishedAnimationWorking = false;

		UnitManager.instance.OnUnitStatusChanged(unitID);
		return CommandResult.Success;
	}

	public override CommandResult CommandForgingQuickFinish(Brisanix.Logic.CommandForgingQuickFinishArgs args)
	{
		if (!PreCommandProcessing(args.time))
			return CommandResult.Failed;

		if (state != State.Forging)
			return CommandResult.AlreadyFinished;

		if (!LogicCost.Pay(GetQuickFinishCost(args.time)))
			return CommandResult.Failed;

		// With endTime set to the command time, state reads ForgingFinished from then on.
		currentForgingItem.endTime = args.time;

		UnitManager.instance.OnUnitStatusChanged(unitID);
		return CommandResult.Success;
	}
}
