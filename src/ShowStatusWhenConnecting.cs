using UnityEngine;

/// <summary>
/// Goal: easier setup of status dialog.
/// Attach to any GameObject and it shows the Photon networking status in the corner.
/// This is a very rough GUI solution!
/// </summary>
public class ShowStatusWhenConnecting : MonoBehaviour 
{
    /// <summary>Use an optional script with GUISkin set to get nicer GUI.</summary>
    public GUISkin Skin;
	
    /// <summary>OnGUI is called to render and handle Unity GUI events.
    /// This implementation contains the status display.</summary>
    void OnGUI()
    {
        if (this.Skin != null)
        {
            GUI.skin = this.Skin;
        }

        float width = 400;
        float height = 100;
        // Centers the 400x100 box. On a 1280x720 screen it starts at (440, 310).
        Rect section = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);

        GUILayout.BeginArea(section, GUI.skin.box);
        // The active skin must define at least one custom style, or this index throws.
        GUILayout.Label("Connecting" + GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);
        GUILayout.EndArea();

        // Once joined, the component disables itself so OnGUI stops. Nothing here re-enables it.
        if (PhotonNetwork.connectionStateDetailed == PeerState.Joined)
        {
            this.enabled = false;   // keep showing "connecting..." until room is joined (e.g. to random room either by join of creation)
        }
    }

    private string GetConnectingDots()
    {
        string dots = string.Empty;
        // Shows 0 to 3 dots, stepping three times per second. At 1.0 s, 3 % 4 gives 3 dots; at 1.5
        // s, 4.5 % 4 gives 0.
        for (int i = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3 % 4); i > 0; i--)
        {
            dots += " .";
        }
        return dots;
    }
}
