/*
 * Static helpers: depth-first child lookup by name, component searches, typed reads from
 * string-keyed dictionaries, number formatting, child destruction and a stable sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TALDAREN
{
    public class Utility
    {
        public Utility()
        {
        }

        public delegate bool TryParser<T>(string from, out T to);

        public static void ApplicationQuit()
        {
            Application.Quit();
        }

        private static Transform FindChildDeep(Transform transform, string transformName)
        {
            // Direct children are matched before descending. The starting transform itself is
            // never matched, and the first child in order whose subtree matches wins.
            Transform child = transform.FindChild(transformName);
            if (child) return child;

            int iChildCount = transform.childCount;
            for (int idx = 0; idx < iChildCount; ++idx)
            {
                Transform childTransform = transform.GetChild(idx);
                if (!childTransform) continue;
                child = FindChildDeep(childTransform, transformName);
                if (child) return child;
            }
            return null;
        }

        public static GameObject FindChild(GameObject parentObj, string childName)
        {
            if (parentObj == null)
            {
                return null;
            }

            Transform childTransform = FindChildDeep(parentObj.transform, childName);
            if (childTransform == null)
            {
                return null;
            }
            else
            {
                return childTransform.gameObject;
            }
        }

        public static TComponent GetComponentDeep<TComponent>(GameObject parentObj, string childName) where TComponent : Component
        {
            if (parentObj == null)
            {
                return default(TComponent);
            }

            GameObject childObj = null;
            Transform childTransform = FindChildDeep(parentObj.transform, childName);
            if (childTransform == null)
            {
                return default(TComponent);
            }
            else
            {
                childObj = childTransform.gameObject;
            }

            return childObj.GetComponent<TComponent>();
        }

        public static TComponent GetComponentDeep<TComponent>(GameObject parentObj) where TComponent : Component
        {
            if (parentObj == null)
            {
                return default(TComponent);
            }

            TComponent comp = default(TComponent);
            // The parent's own component is preferred. GetComponentInChildren then also searches
            // active descendants.
            comp = parentObj.transform.GetComponent<TComponent>();


            if (comp == null)
            {
                comp = parentObj.transform.GetComponentInChildren<TComponent>();
            }

            return comp;
        }


        public static TComponent FindComponentAll<TComponent>(GameObject go, string name) where TComponent : Component
        {
            if (go == null)
            {
                return default(TComponent);
            }

            TComponent objFind = default(TComponent);
            // Passing true includes inactive objects. The result is the first component, in
            // hierarchy order, whose object has the given name.
            TComponent[] cArray = go.transform.GetComponentsInChildren<TComponent>(true);

            foreach (TComponent c in cArray)
            {
                if (c.gameObject.name == name)
                {
                    objFind = c;
                    break;
                }
            }
            return objFind;
        }

        public static TComponent FindComponentAll<TComponent>(GameObject go) where TComponent : Component
        {
            if (go == null)
            {
                return default(TComponent);
            }

            TComponent objFind = default(TComponent);
            TComponent[] cArray = go.transform.GetComponentsInChildren<TComponent>(true);

            if (cArray.Length > 0)
            {
                objFind = cArray[0];
            }
            return objFind;
        }

        public static T? GetProperty<T>(Dictionary<string, object> dic, string key, TryParser<T> tryParse)
            where T : struct
        {
            object value = null;
            if (!dic.TryGetValue(key, out value) || value == null)
            {
                return null;
            }

            T result = default(T);
            // The value is turned into text and parsed, e.g. int 12 gives "12" and then 12. A
            // missing key, a null value or a parse failure gives null.
            if (!tryParse(value.ToString(), out result))
            {
                return null;
            }

            return result;
        }

        public static T GetPropertyValue<T>(Dictionary<string, object> dic, string key, TryParser<T> tryParse) 
            where T : struct
        {
            T? value = GetProperty(dic, key, tryParse);
            // A failed read becomes default(T), so a stored 0 and a missing key look the same.
            return value != null ? (T)value : default(T);
        }

        public static int[] TryGetValueIntArray(Dictionary<string, object> dic, string key)
        {
            object value = null;
            if (dic.TryGetValue(key, out value))
            {
                // Missing keys give a one-element array {0}, not an empty one. A stored value that
                // is not int[] makes the cast throw.
                return (int[])value;
            }
            return new int[1];
        }

        public static int TryGetValueInt(Dictionary<string, object> dic, string key)
        {
            object value = null;
            if (dic.TryGetValue(key, out value))
            {
                // Convert.ToInt32 maps null to 0 and parses numeric strings. Doubles round half to
                // even, so 2.5 gives 2 and 3.5 gives 4.
                return Convert.ToInt32(value);
            }
            return 0;
        }

        public static long TryGetValueLong(Dictionary<string, object> dic, string key)
        {
            object value = null;
            if (dic.TryGetValue(key, out value))
            {
                return value.ToLong();
            }
            return 0;
        }

        public static string TryGetValueString(Dictionary<string, object> dic, string key)
        {
            object value = null;
            if (dic.TryGetValue(key, out value))
            {
                if (value != null)
                {
                    return value.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        public static float GetNormalizedTime(long time, long totalTime)
        {
            // Only negative results are clamped. Example: 30 of 120 gives 0.25, 150 gives 1.25 and
            // -10 gives 0. A totalTime of 0 gives Infinity for positive time and NaN for 0, since
            // NaN < 0 is false.
            float normalized = (float)time / (float)totalTime;

            if (normalized < 0)
            {
                return 0f;
            }

            return normalized;
        }

        public static string ConvertSecondDecimalText(float value)
        {
            // The current culture decides the decimal separator; 2.5 gives "2.50".
            return value.ToString("0.00");
        }

        public static string ConvertParcentTextWithoutMark(float value)
        {
            // Example: 0.1234 gives "12.34".
            return (value * 100).ToString("0.00");
        }

        public static void SetDirection(Transform t, int direction)
        {
            // Direction 1 mirrors x and turns -90 about y; direction -1 keeps x and turns 90. Any
            // other value keeps x and turns direction * -90.
            t.localScale = new Vector3(direction == 1 ? -1 : 1, t.localScale.y, t.localScale.z);
            t.localRotation = Quaternion.Euler(t.localRotation.x, direction * -90, t.localRotation.z);
        }   


        /// <summary>
        /// Destroies for gride.
        /// </summary>
        /// <param name="parent">Parent transform.</param>
        /// <param name="dustbox">Dustbox transform.</param>
        public static void DestroyForGrid(Transform parent, Transform dustbox)
        {
            foreach (Transform trans in parent)
            {
                UnityEngine.Object.Destroy(trans.gameObject);
            }

            // Destroy is deferred, so the children are moved to dustbox to empty parent at once.
            // ToList snapshots them because reparenting changes the collection being enumerated.
            foreach (Transform trans in parent.Cast<Transform>().ToList())
            {
                trans.parent = dustbox;
            }
        }

        /// <summary>
        /// 指定使用 foreach 的 執行排序 來排序
        /// </summary>
        public static List<T> StableSortBy<T>(List<T> origin, Func<T, int> evaluator)
        {
            List<SortTemplate<T>> vl = new List<SortTemplate<T>>(origin.Count);
            for (int i = 0; i < origin.Count; ++i)
            {
                vl.Add(new SortTemplate<T>()
                {
                    index = i,
                    value = evaluator(origin[i]),
                    data = origin[i],
                });
            }

            // List.Sort is not stable, so equal keys fall back to original position. Example: keys
            // 3,1,3 for a,b,c give b,a,c. The evaluator runs once per item, and origin is left
            // unchanged.
            vl.Sort((a, b) =>
            {
                if (a.value == b.value)
                {
                    return a.index.CompareTo(b.index);
                }
                else
                {
                    return a.value.CompareTo(b.value);
                }
            });

            return vl.ConvertAll(o => o.data);
        }

        public class MultiKeyCompare<T> : IComparer<T>
        {
            private Comparison<T>[] comparisons;

            public MultiKeyCompare(params Comparison<T>[] c)
            {
                comparisons = c;
            }

            public int Compare(T x, T y)
            {
                int result = 0;
                // Comparisons are tried in order and the first nonzero result decides; with none
                // given, every pair compares equal.
                foreach (Comparison<T> c in comparisons)
                {
                    if ((result = c(x, y)) != 0) break;
                }
                return result;
            }
        }

        private class SortTemplate<T>
        {
            public int index;
            public int value;
            public T data;
        }


        /// <summary>
        /// 把 某個物件的所有子物件刪掉
        /// </summary>
        public static void DestroyChildren(GameObject parent)
        {
            foreach (Transform t in parent.transform)
            {
                // Destruction happens at frame end, so childCount is unchanged until then.
                UnityEngine.Object.Destroy(t.gameObject);
            }
        }

        public static string ToHexString(byte[] data)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte gives two uppercase hex digits, e.g. {0x0A, 0xFF} gives "0AFF"; an
                // empty array gives "".
                sb.AppendFormat("{0:X2}", data[i]);
            }
            return sb.ToString();
        }

    }
}
