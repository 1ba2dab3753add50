/*
 * Binds a logic condition delegate to its two stored parameters, so check can evaluate it later
 * without arguments.
 */
namespace EnemyAI
{
	public class LogicCondition
	{
		private LogicCD logiccd;

		private object param1;

		private object param2;

		public LogicCondition(LogicCD logiccd, object param1, object param2)
		{
			this.logiccd = logiccd;
			this.param1 = param1;
			this.param2 = param2;
		}

		public bool check()
		{
			return logiccd(param1, param2);
		}
	}
}
