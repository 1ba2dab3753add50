namespace EnemyAI
{
    public class ActionInfo
    {
        public Action action;
        public int id;     // スキルID or アビリティID ( Actionでは不要)
        public int lv;     // スキルレベル or アビリティレベル ( Actionでは不要)
        public int needMp; // 修正必要消費MP (現状同じ)
        public int condition; // 発動条件


        /// <summary>
        /// アクション
        /// </summary>
        /// <param name="action"></param>
        /// <param name="needMp"></param>
        /// <param name="condition"></param>
        public ActionInfo(Action action, int needMp, int condition)
        {
            this.action = action;
            this.needMp = needMp;
            this.condition = condition;
        }

        /// <summary>
        /// スキル
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lv"></param>
        /// <param name="needMp"></param>
        /// <param name="condition"></param>
        public ActionInfo(int id, int lv, int needMp, int condition)
        {
            // Skill entries take their action from the skill id and level lookup.
            int actionID = ActionDDB.GetActionIdOfSkillId_Lv(id, lv);
            this.action = ActionDDB.Get(actionID);
            this.id = id;
            this.lv = lv;
            this.needMp = needMp;
            this.condition = condition;
        }
    }
}
