/*
 * Holds a multicast reset callback that components such as DamageValueUI and ScaleUI add to, so
 * that one invocation resets them all.
 */
using UnityEngine;

public class ResetDelegateUI : MonoBehaviour
{
    public ResetDelegate reset;

    void Awake()
    {
        this.reset = null;
    }

    public void SetDelegate(ResetDelegate reset)
    {
        // Uses += so every registered handler runs in order of registration.
        this.reset += reset;
    }

    public delegate void ResetDelegate(GameObject gameObject);
}
