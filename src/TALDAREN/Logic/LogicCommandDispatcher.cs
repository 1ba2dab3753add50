/*
 * Routes game logic commands to the units they act on and reports a CommandResult. Build commands
 * go through ProcessBuildCommand, which creates the unit from the factory. All other commands go
 * through ProcessCommand, which looks up an existing unit by ID and switches on the command type.
 * The array overload of Process runs commands in order and stops at the first failure without
 * sending packets. The single-command overload sends the command's packet only when it succeeds.
 * Build, Remove and Upgrade hand the unit to BuildersManager when their wait time is positive.
 */
using UnityEngine;

namespace TALDAREN.Logic
{
    public class LogicCommandDispatcher
    {
        private static LogicCommandDispatcher m_instance;
        /// <summary>
        /// Created on first access and stored in m_instance, so every later read returns the same
        /// dispatcher.
        /// </summary>
        public static LogicCommandDispatcher instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new LogicCommandDispatcher();
                }
                return m_instance;
            }
        }

        //コマンド実行
        public void Process(LogicCommand[] commands)
        {
            // Commands run in array order. A failure stops the loop, so later commands never run,
            // while earlier successes stay applied. Unlike the single-command overload, this path
            // sends no packets.
            foreach (LogicCommand command in commands)
            {
                CommandResult res = CommandResult.Failed;

                if (command.type == CommandType.Build)
                {
                    res = ProcessBuildCommand(command);
                }
                else
                {
                    res = ProcessCommand(command);
                }

                // Any result other than Success counts as a failure here, not only Failed.
                if (res != CommandResult.Success)
                {
                    // コマンド失敗
                    LogicLog.Log("Error");

                    break;
                }
            }
        }

        //コマンド実行
        public CommandResult Process(LogicCommand command)
        {
            // Starts as Failed so that a command neither branch handles is reported as a failure.
            CommandResult res = CommandResult.Failed;

            if (command.type == CommandType.Build)
            {
                res = ProcessBuildCommand(command);
            }
            else
            {
                res = ProcessCommand(command);
            }

            // Only a successful command calls SendPacket, so a command rejected by the local logic
            // is never sent.
            if (res != CommandResult.Success)
            {
                // コマンド失敗
                LogicLog.Log("Error");
            }
            else
            {
                // パケット送信
                command.SendPacket();
            }

            return res;
        }

        // 作成コマンド
        private CommandResult ProcessBuildCommand(LogicCommand command)
        {
            CommandResult res = CommandResult.Failed;
            // The cast throws InvalidCastException if a Build command carries any argument type
            // other than CommandBuildArgs.
            CommandBuildArgs args = (CommandBuildArgs)command.arg;

            //作成可能判定
            if (LogicUnit.CanConstruct(args.buildingID))
            {
                // Build does not look up an existing unit. It asks the factory for a unit built
                // from buildingID and unitID, and a null result leaves the result as Failed.
                LogicUnit unit = BrisanixLogicUnitFactory.instance.RestoreUnit(args.buildingID, args.unitID);
                if (unit != null)
                {
                    CommandResult ret = unit.CommandBuild(args);
                    if (ret == CommandResult.Success)
                    {
                        res = CommandResult.Success;

                        LogicUnitInfo data = LogicDataBase.instance.GetUnitInfo(args.buildingID);
                        // The wait time comes from the unit info for the building ID. A builder is
                        // assigned only when the time is above zero, so a building with a time of
                        // 0 takes no builder.
                        int sec = data.buildingTime;
                        if(sec > 0)
                        {
                            //建築担当者を決める
                            BuildersManager.instance.AssignBuilder(unit);
                        }
                    }
                }
            }

            return res;
        }

        // コマンド処理
        private CommandResult ProcessCommand(LogicCommand command)
        {
            // Every non-build command needs an existing unit. An unknown ID returns Failed before
            // any argument is cast.
            LogicUnit unit = LogicDataBase.instance.GetUnitObject(command.unitID);
            if (unit == null)
            {
                return CommandResult.Failed;
            }

            CommandResult res = CommandResult.Failed;

            // Each case casts command.arg to the argument class for that command type, and a
            // mismatched argument throws InvalidCastException. A type with no case here, including
            // Build if it reaches this method, leaves res as Failed.
            switch (command.type)
            {
                // キャンセル
                case CommandType.Cancel:
                    {
                        CommandCancelArgs args = (CommandCancelArgs)command.arg;
                        res = unit.CommandCancel(args);
                    }
                    break;
                // 回収
                case CommandType.Collect:
                    {
                        CommandCollectArgs args = (CommandCollectArgs)command.arg;
                        res = unit.CommandCollect(args);
                    }
                    break;
                // 移動
                case CommandType.Move:
                    {
                        CommandMoveArgs args = (CommandMoveArgs)command.arg;
                        res = unit.CommandMove(args);
                    }
                    break;

                // モンスターを精製する
                case CommandType.MonsterRefine:
                    {
                        CommandMonsterRefineArgs args = (CommandMonsterRefineArgs)command.arg;
                        res = unit.CommandRefineMonster(args);
                    }
                    break;

                case CommandType.MonsterCancel:
                    {
                        CommandMonsterCancelArgs args = (CommandMonsterCancelArgs)command.arg;
                        res = unit.CommandRefineCancelMonster(args);
                    }
                    break;

                case CommandType.MonsterQuickFinish:
                    {
                        CommandMonsterQuickFinishArgs args = (CommandMonsterQuickFinishArgs)command.arg;
                        res = unit.CommandQuickFinishMonster(args);
                    }
                    break;

                    // Monsterを削除する
                case CommandType.MonsterRemove:
                    {
                        CommandMonsterRemoveArgs args = (CommandMonsterRemoveArgs)command.arg;
                        res = unit.CommandRemoveMonster(args);
                    }
                    break;

                // 時間短縮
                case CommandType.QuickFinish:
                    {
                        CommandQuickFinishArgs args = (CommandQuickFinishArgs)command.arg;
                        res = unit.CommandQuickFinish(args);
                    }
                    break;

                // Spell修練
                case CommandType.SpellRefine:
                    {
                        CommandSpellRefineArgs args = (CommandSpellRefineArgs)command.arg;
                        res = unit.CommandRefineSpell(args);
                    }
                    break;

                // Spell修練キャンセル
                case CommandType.SpellCancel:
                    {
                        CommandSpellCancelArgs args = (CommandSpellCancelArgs)command.arg;
                        res = unit.CommandRefineCancelSpell(args);
                    }
                    break;

                // Spell修練即時完了
                case CommandType.SpellQuickFinish:
                    {
                        CommandSpellQuickFinishArgs args = (CommandSpellQuickFinishArgs)command.arg;
                        res = unit.CommandQuickFinishSpell(args);
                    }
                    break;

                // Monster索敵
                case CommandType.UserEnhancersResearch:
                    {
                        CommandEnhancersResearchArgs args = (CommandEnhancersResearchArgs)command.arg;
                        res = unit.CommandEnhancersResearch(args);
                    }
                    break;
                // Monsters削除
                case CommandType.MonstersRemove:
                    {
                        LogicLog.Log("CommandMoster");

                        CommandMonstersRemoveArgs args = (CommandMonstersRemoveArgs)command.arg;
                        res = unit.CommandRemoveMonsters(args);
                    }
                    break;

                // Monster探索
                case CommandType.UserEnhancersFinish:
                    {
                        CommandEnhancersFinishArgs args = (CommandEnhancersFinishArgs)command.arg;
                        res = unit.CommandEnhancersFinish(args);
                    }
                    break;

                // 削除
                case CommandType.Remove:
                    {
                        CommandRemoveArgs args = (CommandRemoveArgs)command.arg;
                        res = unit.CommandRemove(args);
                        // A builder is tied up only after a successful removal, and only when the
                        // unit info's removeTime for unit.unitType is positive.
                        if (res == CommandResult.Success)
                        {
                            LogicUnitInfo data = LogicDataBase.instance.GetUnitInfo(unit.unitType);
                            int sec = data.removeTime;
                            if (sec > 0)
                            {
                                //建築担当者を決める
                                BuildersManager.instance.AssignBuilder(unit);
                            }
                        }
                    }
                    break;

                // アップグレード
                case CommandType.Upgrade:
                    {
                        CommandUpgradeArgs args = (CommandUpgradeArgs)command.arg;
                        res = unit.CommandUpgrade(args);
                        if (res == CommandResult.Success)
                        {
                            LogicUnitInfo data = LogicDataBase.instance.GetUnitInfo(unit.unitType);
                            // For upgrades, the wait that decides builder assignment is read from
                            // the unit's own upgradeTime, not from the unit info.
                            int sec = unit.upgradeTime;
                            if (sec > 0)
                            {
                                //建築担当者を決める
                                BuildersManager.instance.AssignBuilder(unit);
                            }
                        }
                    }
                    break;

                // 建設キャンセル
                case CommandType.RemoveCancel:
                    {
                        CommandRemoveCancelArgs args = (CommandRemoveCancelArgs)command.arg;
                        res = unit.CommandRemoveCancel(args);
                    }
                    break;

                // トラップ売却
                case CommandType.Sell:
                    {
                        CommandSellArgs args = (CommandSellArgs)command.arg;
                        res = unit.CommandSell(args);
                    }
                    break;

                // ブーストダノルード
                case CommandType.Boost:
                    {
                        CommandBoostArgs args = (CommandBoostArgs)command.arg;
                        res = unit.CommandBoost(args);
                    }
                    break;

                // トラップ再装填
                case CommandType.Recycle:
                    {
                        CommandRecycleArgs args = (CommandRecycleArgs)command.arg;
                        res = unit.CommandRecycle(args);
                    }
                    break;
                // トラップ再装填(ID指定)
                case CommandType.AllRecycle:
                    {
                        CommandAllRecycleArgs args = (CommandAllRecycleArgs)command.arg;
                        res = unit.CommandAllRecycle(args);
                    }
                    break;

                // デバッグ用 トラップのダウン解除
                case CommandType.CheatsBreakingTraps:
                    {
                        CommandCheatsBreakingTrapsArgs args = (CommandCheatsBreakingTrapsArgs)command.arg;
                        res = unit.CommandCheatsBreakingTraps(args);
                    }
                    break;

                // The assembly commands use the forging args types from Brisanix.Logic.
                case CommandType.Forging:
                    {
                        Brisanix.Logic.CommandForgingArgs args = (Brisanix.Logic.CommandForgingArgs)command.arg;
                        res = unit.CommandForging(args);
                    }
                    break;
                 case CommandType.ForgingQuickFinish:
                    {
                        Brisanix.Logic.CommandForgingQuickFinishArgs args = (Brisanix.Logic.CommandForgingQuickFinishArgs)command.arg;
                        res = unit.CommandForgingQuickFinish(args);
                    }
                    break;
            }

            // A failure logged here is logged again as "Error" by both Process overloads, so one
            // failed command produces two log lines.
            if (res != CommandResult.Success)
            {
                LogicLog.Log("CommandResult : Error");
            }

            return res;
        }

        public LogicUnit GetUnitData(int unitID)
        {
            LogicUnit unit = null;

            // Returns whatever LogicDataBase holds for the ID without updating it. ProcessCommand
            // treats a null from this lookup as a possible result.
            unit = LogicDataBase.instance.GetUnitObject(unitID);

            return unit;
        }

        public LogicUnit GetUnitData(int unitID,long currentTime)
        {
            LogicUnit unit = null;

            unit = LogicDataBase.instance.GetUnitObject(unitID);
            // The unit must exist, because the lookup result is used without a null check.
            // UpdateUnit advances the unit's state to currentTime before it is returned.
            unit.UpdateUnit(currentTime);

            return unit;
        }

    }
}
