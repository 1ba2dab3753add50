/*
 * Draws a small top-centre label with the gap between the Photon server timestamp and the local
 * tick count, plus a button that refetches the server time.
 */
using UnityEngine;

using System;

public class ServerTime : MonoBehaviour {

    void OnGUI() {
        // The 200-pixel area starts at half the screen width minus 100, so it is centred; at 1920
        // wide, x is 860.
        GUILayout.BeginArea(new Rect(Screen.width / 2 - 100, 0, 200, 30));
        GUILayout.Label(String.Format("Time Offset: {0}", (PhotonNetwork.ServerTimestamp - Environment.TickCount)));

        if (GUILayout.Button("fetch"))
        {
            PhotonNetwork.FetchServerTimestamp();
        }

        GUILayout.EndArea();
    }
}
