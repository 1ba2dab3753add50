/*
 * Asks the SkyObjectManager singleton for the cloud prefab at cloudType and instantiates it as a
 * child at this object's local origin; a null prefab creates nothing.
 */
using UnityEngine;

public class SkyObjectCloud : MonoBehaviour
{
    public int cloudType;

    public void CreateCloud()
    {
        GameObject prefab = SkyObjectManager.instance.GetCloudPrefab(cloudType);
        if (prefab != null)
        {
            GameObject ins = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            ins.transform.parent = transform;
            ins.transform.localPosition = Vector3.zero;
        }
    }
}
