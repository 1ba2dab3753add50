/// <summary>
/// How a resource value label shows a change; 0 shows the new value at once.
/// </summary>
public enum BrisanixResourceValueType
{
	CounterUp = 1
}
