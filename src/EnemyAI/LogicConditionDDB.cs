/*
 * Builds a static table of logic conditions, indexed by ID, on first use; ID 0 always passes and
 * ID 1 tests the owner's current HP percentage against an inclusive range.
 */
using TALDAREN.Network.CommonResponse;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EnemyAI
{
    public static class LogicConditionDDB
    {
        static List<LogicCD> list;

        /// <summary>
        /// Strong static reference that OnwerNowHP_Percent reads, so SetDDBUserInfo must run before
        /// that condition is checked.
        /// </summary>
        static EnemyCtrl owner;

        private static void CreateListFromExcel()
        {
            list.Add(new LogicCD(Unconditional));//disable
            {
                list.Add(new LogicCD(OnwerNowHP_Percent));//param:int,int
            }
        }

        public static LogicCD Get(int id)
        {
            if (list == null)
            {
                CreateList();
            }
            if (id < 0 || id >= list.Count)
            {
                return null;
            }
            return list[id];
        }

        public static void CreateList()
        {
            list = new List<LogicCD>();
            CreateListFromExcel();
        }

        public static void SetDDBUserInfo(EnemyCtrl _owner)
        {
            owner = _owner;
        }

        public static bool Unconditional(object param1, object param2)
        {
            return true;
        }

        /// <summary>
        /// Both params must be boxed ints. For example, 30 of 120 HP is 25 percent, which passes
        /// for 20 and 50 and fails for 30 and 50.
        /// </summary>
        public static bool OnwerNowHP_Percent(object param1, object param2)
        {
            int from = (int)param1;
            int to = (int)param2;
            float f = (float)from;
            float t = (float)to;
            float now = ((float)owner.status._HP / (float)owner.status._MaxHP) * 100f;
            return now >= f && now <= t;
        }
    }
}
