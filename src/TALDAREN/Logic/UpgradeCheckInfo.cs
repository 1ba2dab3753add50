/*
 * Holds the outcome of a cost check, with the resource type that falls short and the missing
 * amount.
 */
using UnityEngine;
using TALDAREN.Logic;

namespace TALDAREN.Logic
{
    public class UpgradeCheckInfo
    {
        private CostActionCheckResult result;
        private int resourceType; //所持的に足りない資源タイプ
        private int shortage; //資源不足分
    }
}
