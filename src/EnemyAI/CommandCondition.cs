/*
 * Pairs one condition delegate with its fixed parameter and a source of target candidates, so
 * check can test that condition against a given attack target by passing all three to the
 * delegate.
 */
using TALDAREN.Network.CommonResponse;
using UnityEngine;

namespace EnemyAI
{
    public class CommandCondition
    {
        CommandCD ccd;
        object param;
        public CommandCondition(CommandCD ccd, object param, TargetCandidate targetCandidate)
        {
            this.ccd = ccd;
            this.param = param;
            this.targetCandidate = targetCandidate;
        }
        public TargetCandidate targetCandidate { get; set; }

        //条件を満たしているか
        public bool check(ActorCtrl attackTarget)
        {
            bool result = ccd(param, targetCandidate, attackTarget);
            return result;
        }
    }
}
