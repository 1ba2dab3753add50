/*
 * Owns one instance of ldrPrefab, made in Awake under this object and hidden at once by Reset.
 * While active, it moves from the start marker to the end marker over ldrTimeSpeed seconds. Create
 * shows it and returns its transform. At the end of the trip, Reset returns it to the start,
 * restores its first scale and hides it, and SkyObjectManager waits for that hidden state.
 */
using UnityEngine;

public class SkyObjectLdrFactory : MonoBehaviour
{
    public float ldrTimeSpeed = 5.0f;
    public Transform skyObjectDefaultStartPosition;
    public Transform skyObjectDefaultEndPosition;
    public GameObject ldrPrefab;
    private float createTimeCount;
    private Transform ldrObjectTransform;
    private GameObject ldrObject;
    private Vector3 scale;

    void Awake()
    {
        ldrObject = Instantiate(ldrPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        scale = ldrObject.transform.localScale;
        ldrObject.transform.SetParent(this.transform);
        Reset();
    }

    void Update()
    {
        if (ldrObject.activeSelf)
        {
            createTimeCount += Time.deltaTime;
            if (createTimeCount >= ldrTimeSpeed)
            {
                createTimeCount = 0.0f;
                Reset();
            }
            else
            {
                // Example: with ldrTimeSpeed 5 and 2 seconds elapsed, the factor is 0.4, so the
                // object sits 40% of the way from start to end.
                ldrObject.transform.localPosition = Vector3.Lerp(skyObjectDefaultStartPosition.localPosition, skyObjectDefaultEndPosition.localPosition, createTimeCount / ldrTimeSpeed);
            }
        }
    }

    public Transform Create()
    {
        Visible();
        return ldrObject.transform;
    }

    public void Reset()
    {
        if (ldrObject != null)
        {
            ldrObject.transform.localPosition = skyObjectDefaultStartPosition.localPosition;
            ldrObject.transform.localScale = scale;
            ldrObject.SetActive(false);
        }
    }

    public void Visible()
    {
        if (ldrObject != null)
        {
            ldrObject.SetActive(true);
        }
    }

}
