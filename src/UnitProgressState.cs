using UnityEngine;

public class UnitProgressState
{
    public int id;

    public int remainingTime;

    public int workTime;

    public float normalizedTime;

    public UIAtlas atlas;

    public string spriteName;

    public string formatText
    {
        get
        {
            // Ignores this object's own fields and reads the magic lab's current unit time
            // instead.
            return TALDAREN.Clock.instance.ConvertShieldFormatText(TALDAREN.SingletonMonoBehaviour<BrisanixMagicLabManager>.instance.currentUnit.GetRefiningSpellLeftTime());
        }
    }
}
