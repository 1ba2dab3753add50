/*
 * Sound manager built from the base alone, so its controllers play nothing.
 */
namespace TALDAREN
{
	public class TaldarenDummySoundManager : TaldarenSoundManagerBase<TaldarenDummySoundManager>
	{
	}
}
