using UnityEngine;

/// <summary>Helps capturing the Unity and PUN logs (in debug builds) to find issues.</summary>
public class SupportLogger : MonoBehaviour
{
    /// <summary>The client will log its traffic stats.</summary>
    public bool LogTrafficStats = true;  // enabled by default

    public void Start()
    {
        // we keep the Logger attached separately, to avoid cleanup when loading new environments.
        GameObject loggerGo = GameObject.Find("PunSupportLogger");
        // Only the first SupportLogger creates the logger. Later ones, including their
        // LogTrafficStats value, have no effect.
        if (loggerGo == null)
        {
            loggerGo = new GameObject("PunSupportLogger");
            // The logger survives scene loads, so the name lookup above finds it next time.
            GameObject.DontDestroyOnLoad(loggerGo);

            SupportLogging logger = loggerGo.AddComponent<SupportLogging>();
            logger.LogTrafficStats = this.LogTrafficStats;
        }
    }
}
