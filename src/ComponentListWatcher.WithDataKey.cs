/*
 * Tracks a changing set of components and keeps one data value per tracked target in a dictionary.
 * Callers supply delegates that list the targets, extract a compare value or reject a target, map
 * a compare value to a key, create a value on appearance and release it on disappearance. The
 * constructor takes a snapshot of compare values, so targets that exist at construction never get
 * onAdd. Check uses GetData to diff the current targets against the snapshot, applies the
 * callbacks to the dictionary, and takes a new snapshot when anything changed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 対象の有無を取得する際のレスポンス確認用ヘルパー
/// </summary>
public partial class ComponentListWatcher<TComponent, TCompare, TDataKey, TDataValue>
where TComponent : MonoBehaviour
where TCompare : System.IComparable<TCompare>
{
    public delegate List<TComponent> ComponentKey();

    public delegate bool CompareKey(TComponent target, out TCompare compareValue);

    public delegate TDataKey GetDataKey(TCompare info);

    public delegate TDataValue OnAdd(TComponent component);

    public delegate void OnDestroy(TDataValue dataValue);

    private ComponentKey getTargets;
    private CompareKey compareMethod;
    /// <summary>
    /// Compare values from the last snapshot. While present, a value here is skipped by Check, and
    /// it is reported only once it disappears.
    /// </summary>
    private HashSet<TCompare> compareList;
    private Dictionary<TDataKey, TDataValue> _data;
    private OnDestroy onDestroy;
    private GetDataKey getDataKey;
    private OnAdd onAdd;
    private List<TComponent> targetsCache;

    public ComponentListWatcher(
        ComponentKey getBaseListMethod,
        CompareKey compareKeyMethod,
        GetDataKey getDataKeyMethod,
        OnAdd onAddMethod,
        OnDestroy onDestroyMethod)
    {

        // The delegates are later called without null checks, so any missing one is rejected here.
        if (getBaseListMethod == null || 
            compareKeyMethod == null || 
            getDataKeyMethod == null || 
            onAddMethod == null || 
            onDestroyMethod == null)
        {
            throw new System.ArgumentNullException();
        }

        getTargets = getBaseListMethod;
        compareMethod = compareKeyMethod;
        getDataKey = getDataKeyMethod;
        onAdd = onAddMethod;
        onDestroy = onDestroyMethod;
        compareList = new HashSet<TCompare>();
        UpdateCompareList();
    }

    public virtual Dictionary<TDataKey, TDataValue> data
    {
        get
        {
            // Created on first access, so GetData can read it before Check has ever stored
            // anything.
            if (_data == null)
            {
                _data = new Dictionary<TDataKey, TDataValue>();
            }

            return _data;
        }
    }

    /// <summary>
    /// 対象のリストを取得し比較用のリストを生成
    /// </summary>
    private void UpdateCompareList()
    {
        compareList.Clear();
        var targets = getTargets();
        foreach (var target in targets)
        {
            TCompare compareValue;
            // Rejected targets stay out of the snapshot and so keep being reported as new. Targets
            // with the same compare value collapse into one entry.
            if (compareMethod(target, out compareValue))
            {
                compareList.Add(compareValue);
            }
        }
    }

    /// <summary>
    /// チェック開始用のMethod
    /// </summary>
    public void Check()
    {
        // Dataの取得とデータの比較
        var newData = GetData(true);
        bool flgUpdate = false;
        foreach (var newValue in newData)
        {
            if (newValue == null)
            {
                continue;
            }

            // Every reported entry counts as a change, even a new target whose key already holds a
            // value, which leaves that value untouched and only refreshes the snapshot.
            flgUpdate = true;
            // DataValueを保持している場合の処理
            if (newValue.value != null)
            {
                // 対象が存在しなくなった場合
                if (newValue.component == null)
                {
                    // DataValueの破棄時のコールバック
                    onDestroy(data[newValue.key]);

                    // 消滅したオブジェクトに関連するDataを削除
                    data.Remove(newValue.key);
                }
            }
            // DataValueを保持していない場合の処理
            else
            {
                // 対象が存在しない場合は何もしない
                if (newValue.component == null)
                {
                    // A vanished target with no stored value has nothing to release.
                    continue;
                }

                // DataValueの生成のコールバック
                data[newValue.key] = onAdd(newValue.component);
            }
        }

        if (flgUpdate)
        {
            // Refreshing only after a change skips rescanning on quiet calls. The refresh also
            // stops the same additions and removals from being reported again.
            UpdateCompareList();
        }
    }


    /// <summary>
    /// Compares the targets now with the last snapshot: a target whose compare value is new comes
    /// back with its component (and the value already held for its key, if any); a compare value
    /// that is gone comes back with a null component and the value held for it. With onlyChanged
    /// false the unchanged targets come back too.
    /// </summary>
    private List<GetDataValues> GetData(bool onlyChanged)
    {
        var result = new List<GetDataValues>();
        var current = new HashSet<TCompare>();
        foreach (var target in getTargets())
        {
            TCompare compareValue;
            // current.Add fails for a repeated compare value, so only the first target carrying it
            // is considered.
            if (!compareMethod(target, out compareValue) || !current.Add(compareValue))
            {
                continue;
            }
            if (onlyChanged && compareList.Contains(compareValue))
            {
                continue;
            }
            TDataKey key = getDataKey(compareValue);
            TDataValue value;
            data.TryGetValue(key, out value);
            result.Add(new GetDataValues(target, key, value));
        }
        // For example, with snapshot {A,B} and current values {B,C}, C comes back with its target,
        // B is skipped, and A comes back with a null component only if the dictionary holds a
        // value for A's key.
        foreach (var compareValue in compareList)
        {
            if (current.Contains(compareValue))
            {
                continue;
            }
            TDataKey key = getDataKey(compareValue);
            TDataValue value;
            if (data.TryGetValue(key, out value))
            {
                result.Add(new GetDataValues(null, key, value));
            }
        }
        return result;
    }

    /// <summary>
    /// GetDataで返す対象・Key・DataValueの組
    /// </summary>
    public class GetDataValues
    {
        public GetDataValues(TComponent component, TDataKey key, TDataValue value)
        {
            this.component = component;
            this.key = key;
            this.value = value;
        }
        public TComponent component;
        public TDataKey key;
        public TDataValue value;
    }
}
