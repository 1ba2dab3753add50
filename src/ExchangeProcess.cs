/*
 * Pays a resource cost with gems. Exec works out the gem price up front, and CheckGem compares it
 * with the player's gems. Exchange then sends the exchange request to the game server and applies
 * it locally only after a response without error. The state machine is driven from Update, reports
 * through the caller's callback at End, and then destroys its own GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;

/// <summary>
/// コストをジェムと交換するProcess
/// </summary>
public class ExchangeProcess : MonoBehaviour
{
    public enum Result
    {
        Success,    // 交換成功
        Failed,     // エラー
    }

    public enum State
    {
        Start,
        CheckGem,
        Exchange,
        Wait,
        End,
        Destroy,
    }

    Action<Result> callback = null;
    Result processResult;
    protected YmFsm<State> fsm = new YmFsm<State>();
    Cost cost;
    /// <summary>
    /// Gem price from LogicCost.GetGemForExchange, fixed when Exec starts.
    /// </summary>
    long needGem;

    void Update()
    {
        fsm.Update();
    }

    public static ExchangeProcess Create()
    {
        GameObject procGo = new GameObject();
        ExchangeProcess proc = procGo.AddComponent<ExchangeProcess>();

        GameObject singleton = GameObject.Find("/singleton");

        procGo.name = "ExchangeProcess";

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
        fsm.RegisterState(State.CheckGem, CheckGemCallback);
        fsm.RegisterState(State.Exchange, ExchangeCallback);
        fsm.RegisterState(State.Wait, WaitCallback);
        fsm.RegisterState(State.End, EndCallback);
        fsm.RegisterState(State.Destroy, DestroyCallback);
    }

    public IEnumerator Exec(Cost cost, Action<Result> callback)
    {
        this.callback = callback;
        this.cost = cost;

        this.needGem = LogicCost.GetGemForExchange(this.cost);

        fsm.nextState = State.CheckGem;

        while (fsm.currentState != State.End)
        {
            yield return null;
        }
    }

    void StartCallback()
    {
    }

    /// <summary>
    /// With too few gems, the gem cost goes through BrisanixResourceCostProcess, but whatever that
    /// returns, this process ends as Failed and no exchange is sent. E.g. needing 120 gems while
    /// holding 100 takes this path, while holding exactly 120 goes on to Exchange.
    /// </summary>
    void CheckGemCallback()
    {
        LogicPlayerData player = LogicDataBase.instance.GetPlayerData();

        if (needGem > player.GetGem())
        {
            fsm.nextState = State.Wait;

            Cost gemCost = new Cost(ResourceType.Gem, needGem);
            StartCoroutine(BrisanixResourceCostProcess.Create().Exec(gemCost, (BrisanixResourceCostProcess.Result result) =>
            {
                processResult = Result.Failed;
                fsm.nextState = State.End;
            }));
        }
        else
        {
            fsm.nextState = State.Exchange;

        }
    }

    void ExchangeCallback()
    {
        fsm.nextState = State.Wait;

        // Sends the resource type, the amount and the current Clock time; needGem itself is not
        // part of the request.
        UserResourcesExchangeGem.Request packet = new UserResourcesExchangeGem.Request();

        packet.resource_type = (int)cost.type;
        packet.value         = cost.value;
        packet.time          = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.UserResourcesExchangeGem(
            packet,
            (UserResourcesExchangeGem.Response ResponsePacket, AsyncRequestError err) =>
            {
                if (err == AsyncRequestError.eNone)
                {
                    // Local resources change only here, after the server accepted; on any error
                    // nothing local changes.
                    LogicCost.Exchange(cost);
                    processResult = Result.Success;
                    fsm.nextState = State.End;
                }
                else
                {
                    processResult = Result.Failed;
                    fsm.nextState = State.End;
                }
            }
        );

    }

    void WaitCallback()
    {
    }

    void EndCallback()
    {
        if (callback != null)
        {
            callback(processResult);
        }

        fsm.nextState = State.Destroy;
    }

    void DestroyCallback()
    {
        DestroyImmediate(gameObject);
    }
}
