/// <summary>
/// How a resource bar or label moves to a new value: at once (NoCounter) or counting toward it.
/// </summary>
public enum BrisanixResourceValueCounter
{
	NoCounter,
	Counter,
}
