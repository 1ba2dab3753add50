namespace TALDAREN.Logic
{
	/// <summary>
	/// A unit that produces something over time (monster camps, spell factories).
	/// </summary>
	public interface IFactoryUnit
	{
	}
}
