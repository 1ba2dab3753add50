/*
 * Keeps the first component of each DataCacher<T> type as its static instance, which holds a
 * string-keyed dictionary. Add refuses keys already present and returns false. Get returns
 * default(T) for an absent key, so a stored default value looks the same as a missing one.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataCacher<T> : MonoBehaviour
{
    public static DataCacher<T> instance;
    public Dictionary<string, T> paramDict = new Dictionary<string, T>();

    private void Awake()
    {
        //シングルトンの作成
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Later copies remove only this component, not their GameObject, and the first
            // instance is kept.
            Destroy(this);
        }
    }

    public bool Add(string key, T value)
    {
        bool addResult = false;

        //既にそのキーが存在するか
        if (paramDict.ContainsKey(key))
        {
            addResult = false;
        }
        else
        {
            paramDict.Add(key, value);
            addResult = true;
        }

        return addResult;
    }

    public T Get(string key)
    {
        //既にそのキーが存在するか
        if (paramDict.ContainsKey(key))
        {
            return paramDict[key];
        }
        return default(T);
    }

    public void Clear()
    {
        paramDict.Clear();
    }
}
