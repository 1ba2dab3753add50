/*
 * Plain data holder for a progress display: an ID, time values, a normalized time, and an atlas
 * with a sprite name. Only formatText computes anything.
 */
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
            // Formats this state's own remaining time.
            return TALDAREN.Clock.instance.ConvertShieldFormatText(remainingTime);
        }
    }
}
