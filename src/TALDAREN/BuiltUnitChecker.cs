/*
 * Once per second, spreads the global Mana and Gold stock across finished units that store that
 * resource, writing each unit's share. DistributionResource picks the eligible units and sorts
 * them by capacity, smallest first. Distribution then splits the stock evenly, caps any unit
 * smaller than the share at its capacity and recurses over the rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN.Logic;

namespace TALDAREN
{
    /// <summary>
    /// 建築済みのストレージユニットを確認する
    /// </summary>
    public class BuiltUnitChecker : SingletonMonoBehaviour<BuiltUnitChecker>
    {
        private void Awake()
        {

        }

        private void Start()
        {
            StartCoroutine(Exec());
        }

        /// <summary>
        /// 余剰資源を分配する
        /// </summary>
        public void DistributionResource(ResourceType resourceType)
        {
            List<LogicUnit> storageUnits = new List<LogicUnit>();
            List<LogicUnit> allUnit = LogicDataBase.instance.GetAllUnit();
            foreach (LogicUnit unit in allUnit)
            {
                // Units under construction or with zero capacity get no share.
                if (unit.GetCapacity(resourceType) > 0 && unit.status != LogicUnitStatus.UnderConstruction)
                {
                    storageUnits.Add(unit);
                }
            }

            if (storageUnits.Count > 0)
            {
                // In ascending order, if the first unit can hold the even share then every later
                // one can too, so only the first unit can be capped and the remainder lands on the
                // largest units.
                storageUnits.Sort((a, b) =>
                {
                    return (int)(a.GetCapacity(resourceType) - b.GetCapacity(resourceType));
                });

                long stock = Singleton<LogicResource>.instance.GetStock(resourceType);
                Distribution(resourceType, stock, storageUnits);
            }
        }

        /// <param name="stock">残りの備蓄量</param>
        private void Distribution(ResourceType resourceType, long stock, List<LogicUnit> storageUnits)
        {
            if (storageUnits.Count <= 0)
            {
                return;
            }

            // 余剰資源を均等になるよう再分配を行う
            // 残りの施設数
            long cnt = storageUnits.Count;
            // Example: stock 100 over capacities 10, 50 and 80 gives a share of 33 with remainder
            // 1. The 10 unit is capped, and the call recurses with 90 over 50 and 80, giving 45
            // each.
            long distStock = stock / cnt;// 1施設に分配する資源量
            long amari = stock % cnt;// 余りは最後に1つずつ施設に分割するようにする

            for (int i = 0; i < storageUnits.Count; i++)
            {
                LogicUnit storageUnit = storageUnits[i];

                // 施設の最大キャパ
                long capacity = storageUnit.GetCapacity(resourceType);
                if (capacity < distStock)
                {
                    // 施設が分配量以下の場合は、最大キャパを設定し、余剰資源は残りの施設で再現計算する
                    storageUnit.SetStock(resourceType, capacity);

                    // 施設が分配量以下だった場合は、その分余剰資源を減らして再帰的に実行する
                    stock -= capacity;
                    // Shares already given to earlier units have been taken out of stock, so the
                    // recursion splits only what is left among the later units.
                    int start = i + 1;
                    if (start < storageUnits.Count)
                    {
                        Distribution(resourceType, stock, storageUnits.GetRange(start, storageUnits.Count - start));
                    }

                    return;
                }

                storageUnit.SetStock(resourceType, distStock);
                stock -= distStock;
            }

            // 余り分を分配する 
            for (int r = storageUnits.Count - 1, i = 0; r >= 0 && i < amari; r--, i++)
            {
                LogicUnit storageUnit = storageUnits[r];
                storageUnit.SetStock(resourceType, storageUnit.GetStock(resourceType) + 1);
            }
        }

        private IEnumerator Exec()
        {
            while (true)
            {
                DistributionResource(ResourceType.Mana);
                DistributionResource(ResourceType.Gold);

                yield return new WaitForSeconds(1);
            }
        }
    }
}
