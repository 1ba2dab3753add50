/*
 * Swaps reference atlases for real ones once asset bundles are loaded. LoadReferenceAtlas queues
 * an atlas whose name ends in "_ref", and Update resolves queued entries from the asset cache each
 * frame until each is found.
 */
using UnityEngine;
using TALDAREN;
using System.Collections.Generic;

public class BrisanixUIAtlasLoader : TALDAREN.AutoSingletonMonoBehaviour<BrisanixUIAtlasLoader>
{
    /// <summary>
    /// Name to whether its replacement has been set; it also stops the same name from being queued
    /// twice.
    /// </summary>
    private Dictionary <string, bool> atlasStatusList = new Dictionary<string, bool>();
    private List <UIAtlas>            atlasLoadingList = new List<UIAtlas>();

    private void Update()
    {
        if (atlasLoadingList.Count > 0)
        {
            if (GameInfoBrisanix.instance != null && GameInfoBrisanix.instance.isAssetBundleLoaded)
            {
                // Walks backwards so removing the current entry does not skip the next; entries
                // whose prefab or UIAtlas is not yet available stay queued and are retried next
                // frame.
                for (int listIndex = atlasLoadingList.Count - 1; listIndex >= 0; listIndex--)
                {
                    UIAtlas atlasData = atlasLoadingList[listIndex];

                    // Drops the 4-character "_ref" suffix to build the path, e.g. "Main_ref"
                    // becomes "Atlas/Main".
                    GameObject prefab = AssetsManager.instance.LoadResourceFromCache("Atlas/" + atlasData.name.Substring(0, atlasData.name.Length - 4)) as GameObject;
                    if (prefab == null)
                    {
                        continue;
                    }

                    UIAtlas tmp = prefab.GetComponent<UIAtlas>();
                    if (tmp == null)
                    {
                        continue;
                    }

                    atlasData.replacement = tmp;
                    atlasStatusList[atlasData.name] = true;

                    atlasLoadingList.Remove(atlasLoadingList[listIndex]);
                }
            }
        }
    }

    public void Clear()
    {
        atlasLoadingList.Clear();
        atlasStatusList.Clear();
    }

    /// <summary>
    /// Returns false without queuing for a name already seen or one not ending in "_ref"; Clear
    /// forgets both lists so a name can be queued again.
    /// </summary>
    public bool LoadReferenceAtlas(UIAtlas refAtlas)
    {
        bool ret = false;
        do
        {
            if (atlasStatusList.ContainsKey(refAtlas.name))
            {
                break;
            }

            if (!refAtlas.name.EndsWith("_ref"))
            {
                break;
            }

            atlasStatusList.Add(refAtlas.name, false);
            atlasLoadingList.Add(refAtlas);
            ret = true;
        } while (false);

        return ret;
    }
}
