/*
 * Singleton that spawns CollectionValue labels from one prefab and passes them its shared
 * lifetime, rise speed, color table and offset. Start looks up the parent panel and the UIRoot by
 * tag, so SetCollectionValue needs Start to have run first.
 */
using UnityEngine;
using TALDAREN;


public class CollectionValueManager : SingletonMonoBehaviour<CollectionValueManager>
{
    public GameObject collectionPrefab;
    public float visibleTime;
    public string attachPanelTag;

    UIRoot uiRoot;
    Transform parentTransform;


    public float valueMoveYValue;

    public Color[] valueColor;

    public Vector3 defaultOffset = new Vector3(0, 5.0f, 0);

    void Start()
    {
        parentTransform = GameObject.FindGameObjectWithTag(attachPanelTag).transform;
        uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
    }

    public void SetCollectionValue(string value, Transform target, int colorID)
    {
        if (collectionPrefab != null)
        {
            GameObject value_object = Instantiate(collectionPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (value_object != null)
            {
                CollectionValue collection_value = value_object.GetComponent<CollectionValue>();
                // An out-of-range colorID falls back to white. With three colors, colorID 3 or -1
                // gives white.
                if(0 <= colorID && colorID < valueColor.Length)
                    collection_value.Set(uiRoot, visibleTime, value, target, parentTransform, valueMoveYValue, valueColor[colorID]);
                else
                    collection_value.Set(uiRoot, visibleTime, value, target, parentTransform, valueMoveYValue, Color.white);


                // Applied after Set because Set never touches the offset. This sets the starting
                // height that the label then rises from.
                collection_value.SetOffset(defaultOffset);
            }
        }
    }
}
