using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// A mine or processor: produces one resource over time for the player to collect.
/// </summary>
public class BrisanixLogicUResourceGenerator : LogicUResourceGenerator
{
	public BrisanixLogicUResourceGenerator(ResourceType resourceType)
		: base(resourceType)
	{
	}
}
