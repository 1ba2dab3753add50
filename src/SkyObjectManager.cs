/*
 * Acts as the scene's sky-object hub. Start loads castle and cloud prefabs by name from the
 * GroundTemplate folder into arrays that GetCastlePrefab and GetCloudPrefab index by type. Each
 * frame, Update launches an object from a random child factory whenever none is running. It also
 * shows or hides the Scaler child when isVisibleSkyObject flips. InitStart forwards to the child
 * SkyObjectScaler, whose setup waits for that call.
 */
using UnityEngine;

public class SkyObjectManager : MonoBehaviour
{
    public static SkyObjectManager instance;
    public Camera mainCamera;
    public string[] castlePrefabNames;
    public string[] cloudPrefabNames;
    
    GameObject visibleSkyObject;
    Transform  castleScaler;
    public bool isVisibleSkyObject = true;
    /// <summary>
    /// Starts false while isVisibleSkyObject defaults to true, so the first Update activates the
    /// Scaler child.
    /// </summary>
    bool oldIsVisibleFlag = false;
    GameObject[] castleInfos;
    GameObject[] cloudInfos;
    SkyObjectLdrFactory[] ldrFactorys;
    public float    ldrCreateTime = 5.0f;
    float           ldrCreateTimeCount = 0.0f;
    /// <summary>
    /// Transform of the factory object launched last; null until the first Update picks one.
    /// </summary>
    Transform       nowLdrObject;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    void Start()
    {
        castleScaler = transform.FindChild("Scaler");
        if (castlePrefabNames.Length > 0)
        {
            castleInfos = new GameObject[castlePrefabNames.Length];
            int index = 0;
            string dirPath = "GroundTemplate/";

            foreach (var name in castlePrefabNames)
            {
                if (AssetsManager.instance != null)
                {
                    castleInfos[index] = AssetsManager.instance.LoadResourceFromCache<GameObject>(dirPath + name);
                }
                
                // Falls back to Resources.Load when AssetsManager is absent or its cache returns
                // null.
                if (castleInfos[index] == null)
                    castleInfos[index] = Resources.Load(dirPath + name) as GameObject;

                ++index;
            }

        }

        if (cloudPrefabNames.Length > 0)
        {
            cloudInfos = new GameObject[cloudPrefabNames.Length];
            int index = 0;
            string dirPath = "GroundTemplate/";

            // Clouds have no Resources fallback: entries stay null when AssetsManager is absent or
            // misses, and SkyObjectCloud then creates nothing for that type.
            foreach (var name in cloudPrefabNames)
            {
                if (AssetsManager.instance != null)
                {
                    cloudInfos[index] = AssetsManager.instance.LoadResourceFromCache<GameObject>(dirPath + name);
                }

                ++index;
            }

        }

        ldrFactorys = GetComponentsInChildren<SkyObjectLdrFactory>();
    }

    void Update()
    {
        if (nowLdrObject != null)
        {
            if (nowLdrObject.gameObject.activeSelf == false)
            {
                ldrCreateTimeCount += Time.deltaTime;
                // The wait counts only while the last object is hidden; with ldrCreateTime 5, a
                // new one launches on the first frame after more than 5 seconds of hidden time.
                if (ldrCreateTimeCount > ldrCreateTime)
                {
                    ldrCreateTimeCount = 0;
                    if (ldrFactorys != null)
                    {
                        // The int overload of Random.Range excludes its upper bound, so rand lies
                        // between 0 and Length - 1.
                        int rand = Random.Range(0, ldrFactorys.Length);
                        nowLdrObject = ldrFactorys[rand].Create();
                    }
                }
            }
        }
        else
        {
            // The first launch happens on the first Update with no wait.
            if (ldrFactorys != null)
            {
                int rand = Random.Range(0, ldrFactorys.Length);
                nowLdrObject = ldrFactorys[rand].Create();
            }
        }




        // Writing only on a flip of the flag leaves the Scaler's active state alone on all other
        // frames.
        if (oldIsVisibleFlag == false && isVisibleSkyObject == true)
        {
            castleScaler.gameObject.SetActive(true);
        }
        else if (oldIsVisibleFlag == true && isVisibleSkyObject == false)
        {
            castleScaler.gameObject.SetActive(false);
        }

        oldIsVisibleFlag = isVisibleSkyObject;
    }

    public GameObject GetCastlePrefab(int type)
    {
        if(type >= 0 && type < castleInfos.Length)
            return castleInfos[type];
        return null;
    }
    public GameObject GetCloudPrefab(int type)
    {
        if (type >= 0 && type < cloudInfos.Length)
            return cloudInfos[type];
        return null;
    }

    public void InitStart()
    { 
        var scaler = GetComponentInChildren<SkyObjectScaler>();
        scaler.InitStart();
    }
}
