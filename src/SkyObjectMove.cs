/*
 * Places this object at a stored default local position plus the camera's horizontal movement
 * divided by pseudoPerspectiveRatio, so a ratio of 10 moves it one tenth as far. SkyObjectScaler
 * calls SetUpDefaultPosition and CreateCastles once, then UpdatePos every frame.
 */
using UnityEngine;

public class SkyObjectMove : MonoBehaviour
{
    public float    pseudoPerspectiveRatio = 10.0f; // 擬似パース値（倍率）
    Vector3  defaultPosition;
    Transform myTransform;

	void Start ()
    {
        myTransform = transform;
        
	}
	
	void Update ()
    {
	}

    public void    UpdatePos( Vector3 cameraMoveVector )
    {
        myTransform.localPosition = defaultPosition + cameraMoveVector / pseudoPerspectiveRatio;
    }

    public void    SetUpDefaultPosition()
    {
        defaultPosition = transform.localPosition;
    }

    public void CreateCastles()
    {
        var castles = GetComponentsInChildren<SkyObjectCastle>();

        foreach (var castle in castles)
        {
            castle.CreateCastle();
        }
    }
    
}
