/*
 * Pools monster GameObjects by string key. Push parks an object inactive under a cache folder
 * object, and Pull hands the longest-parked one back, active again and moved under a container
 * folder object. Both folders are found by name in the scene or created when missing. When
 * enableCache is false, IsStock reports nothing, Pull returns null and Push ignores the object,
 * leaving it active where it was.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// オブジェクトの使い回しを行う。
/// </summary>
public class MonsterPrefabCtrl : MonoBehaviour
{
    private const string cachePath = "Monster - Cache";//キャッシュしているオブジェクトが格納されている
    private const string targetPath = "Monster - Container";//利用しているオブジェクトが格納されている
    private GameObject cacheFolder;
    private GameObject containerFolder;
    [System.NonSerialized]
    public bool enableCache = true;

    /// <summary>
    /// For each key, parked objects in push order; Pull takes from the front, so the oldest object
    /// is reused first.
    /// </summary>
    private Dictionary<string, List<GameObject>> container = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// キャッシュに存在するかをチェック。
    /// </summary>
    /// <param name="key">検索キー</param>
    /// <returns>True:存在している</returns>
    public bool IsStock(string key)
    {
        if(!enableCache)
        {
            return false;
        }
        if (!container.ContainsKey(key))
        {
            return false;
        }
        if (container[key].Count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// オブジェクトを返却する。
    /// 呼出し先はオブジェクトを利用し終わったら返却することを忘れないこと。
    /// </summary>
    /// <param name="key">検索キー</param>
    /// <param name="obj">返却するオブジェクト</param>
    public void Push(string key, GameObject obj)
    {
        if (!enableCache)
        {
            return;
        }
        if(obj == null)
        {
            return;
        }
        CheckFolder();

        if (!container.ContainsKey(key))
        {
            container.Add(key, new List<GameObject>());
        }
        container[key].Add(obj);

        obj.transform.parent = cacheFolder.transform;

        obj.SetActive(false);
    }

    /// <summary>
    /// コンテナから使われていないオブジェクトを引っ張ってくる。
    /// 呼び出し先から利用者は、オブジェクトを再利用できる。
    /// </summary>
    public GameObject Pull(string key)
    {
        if (!enableCache)
        {
            return null;
        }
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }
        CheckFolder();
        if(!container.ContainsKey(key))
        {
            return null;
        }
        if (container[key].Count == 0)
        {
            return null;
        }
        GameObject result = container[key][0];
        if(result != null)
        {
            container[key].RemoveAt(0);
            result.SetActive(true);
            result.transform.parent = containerFolder.transform;
        }

        return result;
    }

    /// <summary>
    /// 中身を掃除する
    /// </summary>
    public void Clear()
    {
        // Only forgets the lists; the parked objects are not destroyed and stay inactive under the
        // cache folder.
        container.Clear();
    }

    /// <summary>
    /// コンテナ基準フォルダを更新する
    /// 存在しないケースは、フォルダ作って対応する
    /// </summary>
    private void CheckFolder()
    {
        //  どっちかが足りないケース
        //  フォルダを簡単に見つけられないんでHierarchyが汚くなりないように整理
        if (containerFolder == null
            || cacheFolder == null)
        {
            // Both folders are looked up again when either one is missing, such as after they were
            // destroyed, and any folder not found by name is created.
            containerFolder = GameObject.Find(targetPath);

            if (containerFolder == null)
            {
                containerFolder = new GameObject(targetPath);
            }

            cacheFolder = GameObject.Find(cachePath);

            if (cacheFolder == null)
            {
                cacheFolder = new GameObject(cachePath);
            }
        }
    }

    void Awake()
    {
        CheckFolder();
    }

    void OnDestroy()
    {
        Clear();
    }
}
