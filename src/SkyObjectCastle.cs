/*
 * Asks the SkyObjectManager singleton for the castle prefab at castleType and instantiates it as a
 * child at this object's local origin; an out-of-range type creates nothing.
 */
using UnityEngine;

public class SkyObjectCastle : MonoBehaviour
{
    public int castleType;

    public void CreateCastle()
    {
        GameObject prefab = SkyObjectManager.instance.GetCastlePrefab(castleType);
        if(prefab != null)
        {
            GameObject ins = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            ins.transform.parent = transform;
            ins.transform.localPosition = Vector3.zero;
        }
    }
}
