/// <summary>
/// States of a quick finish, each with a fixed integer value.
/// </summary>
public enum QuickFinishState
{
	OK = 0,
	NotSupport = 1,
	NotEnoughGem = 2,
	AlreadyFinished = 3
}
