/*
 * Delegate and enum types for enemy AI targeting. Condition and filter callbacks receive a
 * TargetCandidate delegate instead of a ready list, so the callee decides whether and when to
 * build the candidates. ITargetCondate supplies the player, enemy, owner and fellow lists.
 */
using System.Collections.Generic;

namespace EnemyAI
{
    /// <summary>
    /// Inside namespace EnemyAI an unqualified Action resolves to this parameterless delegate
    /// rather than System.Action, even where using System is present.
    /// </summary>
    public delegate void Action();

    public delegate bool CommandCD(object param, TargetCandidate targets, ActorCtrl attackTarget);

    public interface ITargetCondate
    {
        List<ActorCtrl> GetPlayerList();

        List<ActorCtrl> GetEnemyList();

        List<ActorCtrl> GetOwnerList();

        List<ActorCtrl> GetFellowWithoutOwnerList();
    }

    public delegate bool LogicCD(object param1, object param2);

    public enum SkillGroup
    {
        All = 0,
        Attack = 1,
        ExceptAttack = 2,
        CloseRangeAttack = 3,
        MiddleRangeAttack = 4,
        LongRangeAttack = 5,
        PermeterAttack = 6,
        BadStatus = 7,
        GoodStatus = 8,
        GoodStatusPower = 9,
        GoodStatusDefence = 10,
        /// <summary>
        /// Num equals the count of members before it (0 to 10, eleven in all), so it can size
        /// per-group arrays.
        /// </summary>
        Num = 11
    }

    public delegate List<ActorCtrl> TargetCandidate();

    public delegate List<ActorCtrl> TargetFilterCD(object param, TargetCandidate targets);
}
