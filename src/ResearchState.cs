/*
 * Result of a research check: whether research is allowed, why not, and the required enhancer
 * level.
 */
using UnityEngine;

public class ResearchState
{
	public enum State
	{
		OK,
		NotEnoughEnhancerLv,
		MaxLv,
		MonsterCreatDisable,
		SpellCreatDisable
	}

	public bool canResearch = false;
	public State state = State.NotEnoughEnhancerLv;
	public int needEnhancerLv = 0;
}
