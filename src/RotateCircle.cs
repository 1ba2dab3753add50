/*
 * Spins this object around its z axis at rotateValue degrees per second, scaled by frame time, in
 * a coroutine that Start never ends.
 */
using UnityEngine;
using System.Collections;

public class RotateCircle : MonoBehaviour
{
    public float rotateValue = 0.0f;
    Vector3 rotateVec3 = Vector3.zero;
    
	IEnumerator Start ()
    {
        // The rate vector is built once, so later changes to rotateValue have no effect.
        rotateVec3 = new Vector3(0, 0, rotateValue);
        while (true)
        {
            transform.Rotate(rotateVec3 * Time.deltaTime);
            yield return null;
        }
	}
	
}
