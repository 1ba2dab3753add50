/*
 * Extends the player's bag by a fixed step for a gem price, as a state machine run from Update on
 * a singleton component. Start checks the step against the limit, Confirm shows the cost dialog
 * and CheckCost pays the gems. Extend asks the game server and stores the new size it returns.
 * ExtendSuccess or LimitError shows a message before End. Every path ends by calling the caller's
 * callback, after which the component removes itself.
 */
using UnityEngine;
using System;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;
using Worker;
using GameServer.Protocol;
using Brisanix;

/// <summary>
/// バッグ拡張Process
/// </summary>
public class ExtendBagProcess : SingletonMonoBehaviour<ExtendBagProcess>
{
    public enum Result
    {
        Success,    // 成功
        Failed,     // エラー
        Cancel,
    }

    public enum State
    {
        Start,
        Confirm,
        CheckCost,
        Extend,
        ExtendSuccess,
        LimitError,
        Wait,
        End
    }

    Result processResult;
    Action<Result> callback = null;
    protected YmFsm<State> fsm = new YmFsm<State>();
    /// <summary>
    /// Bag size before extending, kept so the success message can show old and new sizes after the
    /// server value has replaced it.
    /// </summary>
    int oldBagNum;

    /// <summary>
    /// States are registered in Awake, so they exist before any Exec.
    /// </summary>
    void Awake()
    {
        fsm.RegisterState(State.Start,          StartCallback);
        fsm.RegisterState(State.Confirm,        ConfirmCallback);
        fsm.RegisterState(State.CheckCost,      CheckCostCallback);
        fsm.RegisterState(State.Extend,         ExtendCallback);
        fsm.RegisterState(State.ExtendSuccess,  ExtendSuccessCallback);
        fsm.RegisterState(State.LimitError,     LimitErrorCallback);
        fsm.RegisterState(State.Wait,           WaitCallback);
        fsm.RegisterState(State.End,            EndCallback);
    }

    void Update()
    {
        fsm.Update();
    }

    /// <summary>
    /// The extra nextState == Start test keeps the loop running when a previous run left
    /// currentState at End, so Exec does not return before the new run has begun.
    /// </summary>
    public IEnumerator Exec(Action<Result> callback)
    {
        this.callback = callback;

        fsm.nextState = State.Start;

        while (fsm.currentState != State.End
               || fsm.nextState == State.Start)
        {
            yield return null;
        }
    }

    void StartCallback()
    {
        BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        oldBagNum = player.max_bag_num;
        // Allowed only if one more step stays within the limit: with max_bag_num 40, step 10 and
        // limit 50, 50 <= 50 goes to Confirm, while 45 would give 55 and go to LimitError.
        if (player.max_bag_num + WorkerMasterData.instance.constants.bag_extend_unit <= WorkerMasterData.instance.constants.bag_extend_limit)
        {
            fsm.nextState = State.Confirm;
        }
        else
        {
            fsm.nextState = State.LimitError;
        }
    }

    void ConfirmCallback()
    {
        fsm.nextState = State.Wait;

        BrisanixCostDialog dialog = new BrisanixCostDialog(
            LocalizeManager.Get("Bag_expansion_001")/* タイトル */
            , LocalizeManager.Get("Bag_expansion_002") /* メッセージ */
            , new Cost(ResourceType.Gem, WorkerMasterData.instance.constants.bag_extend_cost)
            );

        StartCoroutine(DialogManager.instance.Exec(
             dialog,
             false,
             (string btnName) =>
             {
                 // Only the button named "OKButton" continues; any other button cancels.
                 if (btnName == "OKButton")
                 {
                     fsm.nextState = State.CheckCost;
                 }
                 else
                 {
                     processResult = Result.Cancel;
                     fsm.nextState = State.End;
                 }
             }
        ));
    }

    void CheckCostCallback()
    {
        fsm.nextState = State.Wait;

        Cost cost = new Cost(ResourceType.Gem, WorkerMasterData.instance.constants.bag_extend_cost);

        // Any result other than Success ends the process as Cancel, so no server request is made.
        StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, true, (BrisanixResourceCostProcess.Result result) =>
        {
            switch (result)
            {
                case BrisanixResourceCostProcess.Result.Success:
                    fsm.nextState = State.Extend;
                    break;

                default:
                    processResult = Result.Cancel;
                    fsm.nextState = State.End;
                    break;

            }
        }));
    }

    void ExtendCallback()
    {
        // The spinner started here is stopped at the top of the response handler for both success
        // and error.
        GameSystemManager.instance.StartLoadSpinner(true);
        fsm.nextState = State.Wait;

        BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        // The request carries no fields; the server decides the new size, and the client copies
        // response.max_bag_num rather than adding the step itself.
        UsersBagExtend.Request packet = new UsersBagExtend.Request();

        BrisanixServiceManager.service.gsConnection.UsersBagExtend(
            packet,
            (UsersBagExtend.Response response, AsyncRequestError err) =>
            {
                GameSystemManager.instance.StopLoadSpinner();
                // On error the process ends with Failed so Exec completes and the callback is called.
                if (err == AsyncRequestError.eNone)
                {
                    player.max_bag_num = response.max_bag_num;
                    fsm.nextState = State.ExtendSuccess;
                }
                else
                {
                    // 失敗
                    processResult = Result.Failed;
                    fsm.nextState = State.End;
                }
            }
        );
    }

    void ExtendSuccessCallback()
    {
        fsm.nextState = State.Wait;

        BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        BrisanixSoundManager.se.Play(SE.ID_185);

        // The message is filled with the old size and the server-confirmed new size, e.g. 40 and
        // 50.
        DialogManager.MessageDialog dialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer",
            LocalizeManager.Get("Bag_expansion_005", new System.Collections.ArrayList() { oldBagNum, player.max_bag_num }));

        StartCoroutine(DialogManager.instance.Exec(
            dialog,
            1,
            delegate
            {
                processResult = Result.Success;
                fsm.nextState = State.End;
            }
        ));
    }

    void LimitErrorCallback()
    {
        fsm.nextState = State.Wait;

        BrisanixSoundManager.se.Play(SE.ID_185);
        
        DialogManager.MessageDialog dialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer",
            LocalizeManager.Get("@バッグ拡張上限に達しているため\n拡張できません"));

        StartCoroutine(DialogManager.instance.Exec(
                dialog,
                1,
                delegate
                {
                    // Reaching the limit is reported as Failed, not Cancel, once the message is
                    // dismissed.
                    processResult = Result.Failed;
                    fsm.nextState = State.End;
                }
            ));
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

        // Destroys only this component, not its GameObject; it runs after the callback, so the
        // caller already has the result.
        DestroyImmediate(this);
    }
}
