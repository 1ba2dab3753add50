/*
 * Plays voice events only while switched on; a set cancel flag on the builders manager skips one
 * voice and clears the flag.
 */
using TALDAREN;

public class PixieSEEventReceiver : SEEventReciver
{
    public bool isOn = true;
    protected override void VoicePlay(int no)
    {
        if (!isOn) { return; }
        if (!TALDAREN.SingletonMonoBehaviour<BuildersManager>.instance.isCanceled) {
            base.VoicePlay(no);
        }
        else {
            TALDAREN.SingletonMonoBehaviour<BuildersManager>.instance.isCanceled = false;
        }
    }
}
