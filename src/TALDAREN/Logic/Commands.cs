/*
 * Int aliases of CommandType values, so code can compare them with CommandArg.type, which keeps
 * the command type as an int.
 */
namespace TALDAREN.Logic
{
	/// <summary>
	/// Command type numbers (CommandType values) as the args classes set them.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// Each constant is fixed at compile time to its CommandType member's value, so a change to
		/// the enum needs a rebuild of the code that uses these.
		/// </summary>
		public const int RecycleBuilding = (int)CommandType.Recycle;
		public const int AllRecycleBuilding = (int)CommandType.AllRecycle;
		public const int RefineMonster = (int)CommandType.MonsterRefine;
		public const int ResearchEnhancers = (int)CommandType.UserEnhancersResearch;
		public const int FinishEnhancers = (int)CommandType.UserEnhancersFinish;
		public const int CancelRefineMonster = (int)CommandType.MonsterCancel;
		/// <summary>
		/// The FinishRefine names map to the QuickFinish members, and the CancelRefine names map to
		/// the Cancel members.
		/// </summary>
		public const int FinishRefineMonster = (int)CommandType.MonsterQuickFinish;
		public const int MonsterRemove = (int)CommandType.MonsterRemove;
		public const int MonstersRemove = (int)CommandType.MonstersRemove;
		public const int RefineSpell = (int)CommandType.SpellRefine;
		public const int CancelRefineSpell = (int)CommandType.SpellCancel;
		public const int FinishRefineSpell = (int)CommandType.SpellQuickFinish;
	}
}
