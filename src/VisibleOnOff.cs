/*
 * Turns all renderers under this object on or off; any non-zero int means on, and the list is
 * fetched again on each call so children added later are included.
 */
using UnityEngine;

public class VisibleOnOff : MonoBehaviour
{
    Renderer[] renderers;

    public void Visible(int enableInt)
    {
        this.renderers = this.GetComponentsInChildren<Renderer>();

        bool enable = false;
        if (enableInt != 0)
        {
            enable = true;
        }

        foreach (Renderer each in this.renderers)
        {
            each.enabled = enable;
        }
    }
}
