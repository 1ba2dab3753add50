using System.Collections;
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Network;
using System.Text.RegularExpressions;

public partial class AssetBundleManager: MonoBehaviour
{
    private const string platform = "Android";
    private const string prefsPrefix = "ABVer/";
    private const string fkey = "AssetBudleInfo";

    public static AssetBundleManager instance { get; private set; }

    [SerializeField]
    public AssetBundleInfo[] assetBundleList;
    
    private string assetBaseUrl;

    // The folder the bundle list came from; the bundles lie beside it.
    private string bundleFolderUrl;
    
    private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
    
    private SortedDictionary<string, int> localInfo = new SortedDictionary<string, int>();

    private Dictionary<string, string> bundleMarker = new Dictionary<string, string>();

    public int updateNum { get; private set; }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    private void InitLocalInfo()
    {
        string path = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(fkey));

        string json = DataSaveUtil.LoadTextPathComplete(path);
        if (string.IsNullOrEmpty(json))
        {
            localInfo = new SortedDictionary<string, int>();
        }
        else
        {
            LocalInfoContainer container = JsonUtility.FromJson<LocalInfoContainer>(json);
            localInfo = container.info;
            container.Cleanup();
            container = null;
        }
    }

    public void ClearAssetbundleList()
    {
        assetBundleList = new AssetBundleInfo[0];
    }

    public void SetBaseURL(string url)
    {
        System.Random rnd = new System.Random();

        int length = rnd.Next(1, 10);
        assetBaseUrl = string.Empty;
        for (int i = 0; i < length; i++)
        {
            assetBaseUrl += string.Format("{0}{1}", assetBaseUrl, rnd.Next());
        }

        assetBaseUrl += string.Format("{0}{1}", assetBaseUrl, url);
    }

    public string GetBaseURL()
    {
        if (string.IsNullOrEmpty(assetBaseUrl))
        {
            return null;
        }
        
        Regex regex = new Regex("https?://.*");
        Match m = regex.Match(assetBaseUrl);
        if (m.Success == true)
        {
            string url = m.Value;
            SetBaseURL(url);
            return url;
        }

        return string.Empty;
    }

    public bool IsNeedDownload()
    {
        if (!IsInitialized())
        {
            return false;
        }

        bool result = false;
        foreach(AssetBundleInfo info in assetBundleList)
        { 
            int version = GetLocalInfo(info.name, -1);
            if(version != info.version)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool IsInitialized()
    {
        InitLocalInfo();

        if (assetBundleList != null && assetBundleList.Length > 0)
        {
            return true;
        }
        return false;
    }

    public int GetAssetBundleNum()
    {
        if (!IsInitialized())
        {
            return 0;
        }

        return assetBundleList.Length;
    }

    public IEnumerator GetAssetBundleList(Action<bool> callback = null)
    {
        string server = GetBaseURL();
        if (string.IsNullOrEmpty(server))
        {
            yield break;
        }

        string file = Encoding.Unicode.GetString(Convert.FromBase64String("")).Replace("release", NetworkConnector.instance.APIURL.ToString().ToLower());
        string folder = Path.Combine(Path.Combine(Encoding.Unicode.GetString(Convert.FromBase64String("")), BuildInfomation.assetBundleVersion), NetworkConnector.instance.APIURL.ToString().ToLower());
        string url = Path.Combine(Path.Combine(server, folder), AssetBundleInfo.EncodeName(file)).Replace("\\", "/");
        bundleFolderUrl = Path.Combine(server, folder).Replace("\\", "/");

        file = string.Empty;
        folder = string.Empty;

        while (!Caching.ready)
        {
            yield return null;
        }

		string wwwError = string.Empty;
		byte[] wwwData = null;
        using (WWW www = new WWW(string.Format("{0}?{1}", url, UnixDateScript.FromNowDateTime())))
        {
            while (!www.isDone && string.IsNullOrEmpty(www.error))
            {
                yield return null;
            }
            wwwError = www.error;
            if (string.IsNullOrEmpty(wwwError))
            {
                wwwData = www.bytes;
            }
        }
        
        if (string.IsNullOrEmpty(wwwError) && wwwData.Length > 0)
        {
            string json = GZipManager.DecompressString(wwwData);
            AssetBundleLists listBase = JsonUtility.FromJson<AssetBundleLists>(json);
            assetBundleList = listBase.list;
            if (callback != null)
            {
                callback(true);
            }
        } 
        else
        {
            string title = LocalizeManager.Get("ConnectionError_TITLE");
            string message = LocalizeManager.Get("ConnectionError_MESSAGE");
            var dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
            yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
            {
                assetBundleList = null;
                SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
            }));
        }
    }

    /// <summary>
    /// Goes through the bundle list: onBundle hears of each bundle (count from 1, "ABVer/" + name)
    /// before it is fetched, and only a bundle whose version differs from the local one is
    /// downloaded and saved. onProgress gets the share of bundles done; onResult true at the end.
    /// A failed download shows the connection error dialog, which returns to the title.
    /// </summary>
    public IEnumerator DownloadAll(Action<int, string> onBundle, Action<float> onProgress, Action<bool> onResult)
    {
        if (!IsInitialized())
        {
            if (onResult != null)
            {
                onResult(true);
            }
            yield break;
        }

        for (int i = 0; i < assetBundleList.Length; i++)
        {
            AssetBundleInfo info = assetBundleList[i];
            string key = GetKey(info.name);
            if (onBundle != null)
            {
                onBundle(i + 1, prefsPrefix + info.name);
            }
            if (GetLocalInfo(key, -1) != info.version)
            {
                string wwwError = string.Empty;
                byte[] wwwData = null;
                string url = Path.Combine(bundleFolderUrl ?? string.Empty, AssetBundleInfo.EncodeName(info.name)).Replace("\\", "/");
                using (WWW www = new WWW(url))
                {
                    while (!www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        yield return null;
                    }
                    wwwError = www.error;
                    if (string.IsNullOrEmpty(wwwError))
                    {
                        wwwData = www.bytes;
                    }
                }
                if (!string.IsNullOrEmpty(wwwError) || wwwData == null)
                {
                    yield return StartCoroutine(ConnectionErrorDialog(wwwError));
                    yield break;
                }

                if (bundles.ContainsKey(key))
                {
                    if (bundles[key] != null)
                    {
                        bundles[key].Unload(true);
                    }
                    bundles.Remove(key);
                }
                bool saved = false;
                string path = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(key));
                using (MemoryStream input = new MemoryStream(wwwData))
                using (FileStream output = new FileStream(path, FileMode.Create))
                {
                    yield return StartCoroutine(SaveAssetBundleCoroutine(input, output, result => saved = result, null));
                }
                if (!saved)
                {
                    yield return StartCoroutine(ConnectionErrorDialog(string.Empty));
                    yield break;
                }
                SetLocalInfo(key, info.version);
                SaveLocalInfo();
            }
            if (onProgress != null)
            {
                onProgress((float)(i + 1) / assetBundleList.Length);
            }
        }

        if (onResult != null)
        {
            onResult(true);
        }
    }

    private IEnumerator ConnectionErrorDialog(string error)
    {
        UserSetting.authenticityToken = string.Empty;

        // 通信エラー時のダイアログ
        string title = LocalizeManager.Get("ConnectionError_TITLE");
        string message = LocalizeManager.Get("ConnectionError_MESSAGE");
        var dialog = new BrisanixRebootDialog(title, message, LocalizeManager.Get("Button_Txt_006"), false);
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (buttonName) =>
        {
            assetBundleList = null;
            SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
        }));
    }

    public void ReleaseAllBundles(bool unloadAllLoadedObjects =  false)
    {
        if (bundles.Count > 0)
        {
            Resources.UnloadUnusedAssets();
            foreach (var bundle in bundles.Values)
            {
                bundle.Unload(unloadAllLoadedObjects);
            }
            bundles.Clear();
        }
    }

    private bool isContainsBundles(string key)
    {
        foreach (var bundle in bundles.Keys)
        {
            if (key == bundle)
            {
                return true;
            }
        }
        return false;
    }

    void OnLevelWasLoaded(int level)
    {
        if (NotSupportDevices.IsSupport())
        {
            AssetsManager.instance.ResourceCacheClear(DynamicTextureLoad:true);
            foreach (var info in localInfo)
            {
                if (!bundles.ContainsKey(info.Key) && !info.Key.Contains("EXTSND"))
                {
                    AssetBundle bundle = CreateAssetBundle(info.Key);
                    if (bundle != null)
                    {
                        bundles.Add(info.Key, bundle);
                    }
                }
            }
        }
        else
        {
            AssetsManager.instance.ResourceCacheClear();
            ReleaseAllBundles(true);
        }
        
        GC.Collect(0);
    }

    /// <summary>
    /// BundleMarker上にプレハブが登録されていないかの確認を行う
    /// </summary>
    private AssetBundle SearchInBundleMarker(string prefabName)
    {
        if(!bundleMarker.ContainsKey(prefabName)) { return null; }

        string bundleName = bundleMarker[prefabName];
        if (bundles.ContainsKey(bundleName))
        {
            return bundles[bundleName];
        }

        AssetBundle bundle = CreateAssetBundle(bundleName);
        if (bundle == null)
        {
            return null;
        }

        if (!bundle.Contains(prefabName))
        {
            bundle.Unload(true);
            return null;
        }

        bundles[bundleName] = bundle;
        return bundle;
    }
    
    private AssetBundle CreateAssetBundle(string bundleName)
    {
        if (bundleName.Contains("EXTSND"))
        {
            return null;
        }
        string path = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(bundleName));

        if (!File.Exists(path))
        {
            return null;
        }

        AssetBundle newBundle = AssetBundle.LoadFromFile(path);
        if (newBundle == null)
        {
            return null;
        }

        return newBundle;
    }

    private Object CreateAndLoadAssetBundle(string bundleName, string prefabName, System.Type t)
    {
        AssetBundle bundle = CreateAssetBundle(bundleName);
        if (bundle == null)
        {
            return null;
        }

        if (!bundle.Contains(prefabName))
        {
            bundle.Unload(true);
            return null;
        }
        
        bundles[bundleName] = bundle;
        bundleMarker[prefabName] = bundleName;
        return bundle.LoadAsset(prefabName, t);
    }
    
    private Object LoadInBundles(string prefabName, System.Type t)
    {
        if (bundles != null && bundles.Count > 0)
        {
            foreach (var bundle in bundles)
            {
                if (bundle.Value != null && bundle.Value.Contains(prefabName))
                {
                    bundleMarker[prefabName] = bundle.Key;
                    return bundle.Value.LoadAsset(prefabName, t);
                }
            }
        }
        
        return null;
    }

    public Object Load(string prefabName)
    {
        return Load(prefabName, typeof(Object));
    }

    public Object Load(string prefabName, System.Type t)
    {
        if(bundleMarker.ContainsKey(prefabName))
        {
            if(bundleMarker[prefabName] == string.Empty) { return null; }
        }

        Object prefab = null;

        AssetBundle bundle = SearchInBundleMarker(prefabName);
        if (bundle != null)
        {
            if (!bundle.Contains(prefabName))
            {
#if BRISANIX_DEBUG && ERROR
                Debug.LogError(string.Format("BundleMarker not withIn prefab \n {0}", prefabName));
#endif
            }

            return bundle.LoadAsset(prefabName, t);
        }

        prefab = LoadInBundles(prefabName, t);
        if (prefab)
        {
            return prefab;
        }
        
        foreach (var info in localInfo.Keys)
        {
            if (isContainsBundles(info))
            {
                continue;
            }
            
            prefab = CreateAndLoadAssetBundle(info, prefabName, t);
            if (prefab)
            {
                return prefab;
            }
        }
        
        bundleMarker[prefabName] = string.Empty;
        return null;
    }

    private IEnumerator LoadAsyncWait(AssetBundleRequest req, Action<Object> callback)
    {
        if (req == null)
        {
            yield break;
        }
        yield return req;
        if (req != null && callback != null)
        {
            callback(req.asset);
        }
    }
    
    /// <summary>
    /// Loads over frames from the bundle already known to hold the prefab; otherwise the bundles
    /// are searched as Load does. The callback gets the asset, or null when no bundle holds it.
    /// </summary>
    public IEnumerator LoadAsync(string prefabName, System.Type t, Action<Object> callback)
    {
        AssetBundle bundle = SearchInBundleMarker(prefabName);
        if (bundle == null)
        {
            Object prefab = Load(prefabName, t);
            if (callback != null)
            {
                callback(prefab);
            }
            yield break;
        }
        yield return StartCoroutine(LoadAsyncWait(bundle.LoadAssetAsync(prefabName, t), callback));
    }

    public IEnumerator LoadAsync<T>(string prefabName, Action<Object> callback) where T : UnityEngine.Object
    {
        yield return StartCoroutine(LoadAsync(prefabName, typeof(T), callback));
    }

    public bool ExistsEXTSND(string key)
    {
        bool hasFile = false;
        foreach (var info in localInfo.Keys)
        {
            if (info.StartsWith(key))
            {
                string path1 = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(info));
                hasFile = File.Exists(path1);
                break;
            }
        }
        return hasFile;
    }
    
    public byte[] LoadEXTSND(string key)
    {
        byte[] bytes = null;
        foreach (var info in localInfo.Keys)
        {
            if (info.StartsWith(key))
            {
                string path1 = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(info));
                bytes = File.ReadAllBytes(path1);
                break;
            }
        }
        return bytes;
    }
    
    public int? GetVersion(string name)
    {
        int? version = null;
        foreach (AssetBundleInfo info in assetBundleList)
        {
            if (info.name.StartsWith(name))
            {
                version = info.version;
                break;
            }
        }
        return version;
    }

    public long GetAllAssetBundleSize()
    {
        if (!IsInitialized())
        {
            return -1;
        }

        long size = 0;
        foreach(AssetBundleInfo info in assetBundleList)
        {
            size += info.size;
        }
        return size;
    }

    public long GetUpdatedAssetBundleSize()
    {
        if (!IsInitialized())
        {
            return -1;
        }
        
        long size = 0;
        updateNum = 0;

        foreach (AssetBundleInfo info in assetBundleList)
        {
            int version = GetLocalInfo(GetKey(info.name), -1);
            if (version != info.version)
            {
                size += info.size;
                updateNum += 1;
            }
        }

        return size;
    }

    public bool IsNewVersion(string name)
    {
        bool result = true;
        foreach (AssetBundleInfo info in assetBundleList)
        {
            if (prefsPrefix + info.name == name)
            {
                int version = GetLocalInfo(GetKey(info.name), -1);
                if (version == info.version)
                {
                    result = false;
                }
                break;
            }
        }
        return result;
    }

    public void ForceReleaseEXTSND()
    {
        //ここで上げるバンドルは削除する
        List<string> bundleKeyDeleteList = new List<string>();

        foreach(var key in bundles.Keys)
        {
            if(key.Contains("EXTSND"))
            {
                bundleKeyDeleteList.Add(key);
            }
        }

        foreach(var key in bundleKeyDeleteList)
        {
            bundles[key].Unload(true);
            bundles.Remove(key);
        }
        
        List<string> localInfoKeyDeleteList = new List<string>(localInfo.Keys);
        foreach(var key in localInfoKeyDeleteList)
        {
            if (key.Contains("EXTSND"))
            {
                localInfo.Remove(key);
            }
        }
    }

    public string GetKey(string name)
    {
        return name;
    }

    private int GetLocalInfo(string key, int def)
    {
        string path = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(key));
        if (!File.Exists(path))
        {
            return def;
        }
        if (!localInfo.ContainsKey(key))
        {
            return def;
        }
        return localInfo[key];
    }

    private void SetLocalInfo(string key, int ver)
    {
        if (!localInfo.ContainsKey(key))
        {
            localInfo.Add(key, ver);
        }
        else
        {
            localInfo[key] = ver;
        }
    }

    private void SaveLocalInfo()
    {
        LocalInfoContainer container = new LocalInfoContainer(localInfo);
        string json = JsonUtility.ToJson(container);
        container.Cleanup();
        container = null;

        string path = Path.Combine(DataSaveUtil.AppExtPath, AssetBundleInfo.EncodeName(fkey));
        DataSaveUtil.SavePathComplete(path, json, true);
    }

    public void OverriteAssetBundleInfo()
    {
        localInfo.Clear();
        foreach(var info in assetBundleList)
        {
            localInfo.Add(info.name, info.version);
        }

        SaveLocalInfo();
    }

    public static IEnumerator SaveAssetBundleCoroutine(
        Stream input,
        Stream output,
        Action<bool> result,
        Action<int> progress)
    {
        byte[] buff = new byte[51200];
        int readSize = 0;
        int readProgress = 0;
        bool process = true;
        DateTime dt = DateTime.Now;

        while ((readSize = input.Read(buff, 0, buff.Length)) > 0)
        {
            try
            {
                output.Write(buff, 0, readSize);
                output.Flush();

                readProgress += readSize;
            }
            catch (Exception e)
            {
#if BRISANIX_DEBUG && ERROR
                Debug.LogError(e.Message);
#endif
                process = false;
                break;
            }
            TimeSpan ts = DateTime.Now - dt;
            if (ts.TotalMilliseconds > 50)
            {
                if (progress != null)
                {
                    output.Flush();
                    progress(readProgress);
                }
                yield return null;
                dt = DateTime.Now;
            }
        }

        buff = null;
        if (result != null)
        {
            result(process);
        }
    }

    [Serializable]
    public class AssetBundleLists
    {
        public AssetBundleInfo[] list;
    }

    [Serializable]
    public class LocalInfoContainer : ISerializationCallbackReceiver
    {
        [NonSerialized]
        public SortedDictionary<string, int> info;

        [SerializeField]
        List<string> _key;
        [SerializeField]
        List<int> _value;

        public LocalInfoContainer() { }
        public LocalInfoContainer(SortedDictionary<string, int> source)
        {
            info = source;
        }
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            int length = _key.Count;
            info = new SortedDictionary<string, int>();
            for (int i = 0; i < length; i++)
            {
                info.Add(_key[i], _value[i]);
            }
            _key.Clear();
            _key = null;
            _value.Clear();
            _value = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            _key = new List<string>(info.Count);
            _value = new List<int>(info.Count);
            foreach (var item in info)
            {
                _key.Add(item.Key);
                _value.Add(item.Value);
            }
        }

        public void Cleanup()
        {
            if (_key != null)
            {
                _key.Clear();
                _key = null;
            }
            if (_value != null)
            {
                _value.Clear();
                _value = null;
            }

            info = null;
        }
    }
}
