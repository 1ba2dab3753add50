/*
 * Runs the checks needed before a builder can start a job, as a small state machine driven from
 * Update. Exec starts at CheckBuilder, which goes to AskQuickFinish when no builder is free and to
 * CheckCost otherwise. Each asynchronous step parks the machine in Wait and lets its own
 * completion callback choose the next state. End reports the result to the caller's callback once,
 * then Destory removes the GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;

public class BuilderActionProcess : MonoBehaviour
{
    public enum Result
    {
        Success,
        Failed,
        Cancel
    }

    public enum State
    {
        Start,
        CheckBuilder,
        AskQuickFinish,
        CheckCost,
        Wait,
        End,
        Destory
    }

    Cost cost;
    Result processResult;
    Action<Result> callback = null;
    protected YmFsm<State> fsm = new YmFsm<State>();

    void Update()
    {
        fsm.Update();
    }

    /// <summary>
    /// Use this rather than AddComponent alone, since states must be registered before Exec; the
    /// object is parented under "/singleton" when that exists.
    /// </summary>
    public static BuilderActionProcess Create()
    {
        GameObject procGo = new GameObject();
        BuilderActionProcess proc = procGo.AddComponent<BuilderActionProcess>();

        GameObject singleton = GameObject.Find("/singleton");

        procGo.name = "BuilderActionProcess";

        if (singleton != null)
        {
            procGo.transform.parent = singleton.transform;
        }

        proc.RegisterState();

        return proc;
    }

    void RegisterState()
    {
        fsm.RegisterState(State.Start, StartCallback);
        fsm.RegisterState(State.CheckBuilder, CheckBuilderCallback);
        fsm.RegisterState(State.AskQuickFinish, AskQuickFinishCallback);
        fsm.RegisterState(State.CheckCost, CheckCostCallback);
        fsm.RegisterState(State.Wait, WaitCallback);
        fsm.RegisterState(State.End, EndCallback);
        fsm.RegisterState(State.Destory, DestroyCallback);
    }

    /// <summary>
    /// Yields once per frame until the state machine's current state is End; the caller's callback
    /// runs from EndCallback.
    /// </summary>
    public IEnumerator Exec(Cost cost, Action<Result> callback)
    {
        this.callback = callback;
        this.cost = cost;

        fsm.nextState = State.CheckBuilder;

        while (fsm.currentState != State.End)
        {
            yield return null;
        }
    }
    
    void StartCallback()
    {
    }
    
    void CheckBuilderCallback()
    {
        fsm.nextState = State.Wait;

        if (BuildersManager.instance.freeBuildersNum == 0)
        {
            fsm.nextState = State.AskQuickFinish;
        }
        else
        {
            fsm.nextState = State.CheckCost;
        }
    }
    
    void AskQuickFinishCallback()
    {
        fsm.nextState = State.Wait;

        // Offers to finish the building with the lowest cost at its gem quick-finish price; only
        // Success goes on to paying the cost, any other result cancels the whole process.
        LogicUnit unit = BuildersManager.instance.FindMinCostBuilding();
        Cost gemCost = new Cost(ResourceType.Gem, LogicCost.GetNeedGemForQuickFinish(unit));
        StartCoroutine(QuickFinishProcess.Create().Exec(unit, gemCost, true, (QuickFinishProcess.Result result) =>
        {
            switch (result)
            {
                case QuickFinishProcess.Result.Success:
                    fsm.nextState = State.CheckCost;
                    break;

                default:
                    processResult = Result.Cancel;
                    fsm.nextState = State.End;
                    break;
            }
        }));

    }
    
    void CheckCostCallback()
    {
        fsm.nextState = State.Wait;
        // Any outcome other than Success ends as Cancel.
        StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, (BrisanixResourceCostProcess.Result result) =>
        {
            switch (result)
            {
                case BrisanixResourceCostProcess.Result.Success:
                    processResult = Result.Success;
                    fsm.nextState = State.End;
                    break;

                default:
                    processResult = Result.Cancel;
                    fsm.nextState = State.End;
                    break;

            }
        }));
    }
    
    void WaitCallback()
    {
    }
    
    /// <summary>
    /// Calls the callback before switching to Destory, so the caller gets the result before the
    /// object is destroyed.
    /// </summary>
    void EndCallback()
    {
        if (callback != null)
        {
            callback(processResult);
        }

        fsm.nextState = State.Destory;
    }
    
    void DestroyCallback()
    {
        DestroyImmediate(gameObject);
    }
}
