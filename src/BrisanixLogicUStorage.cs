using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// A vault: raises how much of one resource the player can hold.
/// </summary>
public class BrisanixLogicUStorage : LogicUStorage
{
	public BrisanixLogicUStorage(ResourceType resourceType)
		: base(resourceType)
	{
	}
}
