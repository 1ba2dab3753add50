// Stands in for the Unity engine's object cloning behind Instantiate (tree, components, serialized fields, inner references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Skip = new object();

		public static Object Clone(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null) srcGo = srcComp.gameObject;
			if (srcGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject root;
			Engine.s_building++;
			try
			{
				root = CloneTree(srcGo, map);
				root.m_IsAsset = true;
				root.name = srcGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component sc = pair.Key as Component;
					if (sc != null) CopyComponent(sc, (Component)pair.Value, map);
				}
				Transform st = srcGo.transform;
				Transform rt = root.transform;
				rt.localPosition = st.position;
				rt.localRotation = st.rotation;
				rt.localScale = st.localScale;
				if (parent != null) rt.SetParent(parent, worldSpace);
				if (setPose)
				{
					rt.position = position;
					rt.rotation = rotation;
				}
				root.m_IsAsset = false;
			}
			finally
			{
				Engine.s_building--;
			}
			if (root.activeInHierarchy) Engine.HierarchyActiveChanged(root, true);
			return srcComp != null ? map[srcComp] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				Component nc;
				if (c is Transform)
				{
					nc = c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType(), false);
					Transform t = (Transform)nc;
					Transform s = (Transform)c;
					t.localPosition = s.localPosition;
					t.localRotation = s.localRotation;
					t.localScale = s.localScale;
				}
				else
				{
					nc = go.AddComponent(c.GetType(), false);
					if (nc == null) continue;
				}
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = CloneTree(child.m_GameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		static bool IsStandIn(Type t)
		{
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
		}

		static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			dst.hideFlags = src.hideFlags;
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
				CopyFields(t, src, dst, map, IsStandIn(t), 0);
		}

		// Public and [SerializeField] fields as the engine serializes them; the stand-ins' own classes keep all their fields.
		// Delegates (event subscribers) are never shared with the copy.
		static void CopyFields(Type t, object src, object dst, Dictionary<Object, Object> map, bool all, int depth)
		{
			foreach (FieldInfo f in t.GetFields(Flags))
			{
				if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (!all && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))) continue;
				object sv = f.GetValue(src);
				if (f.IsInitOnly)
				{
					FillCollection(sv, f.GetValue(dst), map, depth);
					continue;
				}
				object v = CopyValue(sv, map, all, depth);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// A readonly list or dictionary of a stand-in gets the source's entries.
		static void FillCollection(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			if (src == null || dst == null || ReferenceEquals(src, dst)) return;
			IList sl = src as IList;
			IList dl = dst as IList;
			if (sl != null && dl != null && !dl.IsFixedSize)
			{
				dl.Clear();
				foreach (object e in sl)
				{
					object ne = CopyValue(e, map, true, depth + 1);
					dl.Add(ne == Skip ? e : ne);
				}
				return;
			}
			IDictionary sd = src as IDictionary;
			IDictionary dd = dst as IDictionary;
			if (sd != null && dd != null)
			{
				dd.Clear();
				foreach (DictionaryEntry e in sd)
				{
					object nv = CopyValue(e.Value, map, true, depth + 1);
					dd[e.Key] = nv == Skip ? e.Value : nv;
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool shallowFallback, int depth)
		{
			// A null stays null here, even in a [Serializable] class field, whereas Unity's
			// serializer gives such a field a fresh instance in the clone.
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type vt = v.GetType();
			// A user struct is copied whole, its private fields too; Unity's serializer copies
			// only its serialized fields, and leaves a struct without [Serializable] at its
			// default.
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return v;
			if (depth > 7) return shallowFallback ? v : Skip;
			Array arr = v as Array;
			if (arr != null && arr.Rank == 1)
			{
				Array na = Array.CreateInstance(vt.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object e = CopyValue(arr.GetValue(i), map, true, depth + 1);
					na.SetValue(e == Skip ? arr.GetValue(i) : e, i);
				}
				return na;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach (object e in src)
				{
					object ne = CopyValue(e, map, true, depth + 1);
					nl.Add(ne == Skip ? e : ne);
				}
				return nl;
			}
			if (vt.Assembly == typeof(Object).Assembly && vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt))
			{
				object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(vt, true)
					: RuntimeHelpers.GetUninitializedObject(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Flags))
					{
						if (f.IsLiteral || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
						object nv = CopyValue(f.GetValue(v), map, false, depth + 1);
						if (nv != Skip) f.SetValue(copy, nv);
					}
				}
				return copy;
			}
			if (shallowFallback && v is IDictionary && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(vt);
				FillCollection(v, nd, map, depth);
				return nd;
			}
			if (v is Delegate) return Skip;
			return shallowFallback ? v : Skip;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(Object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}
	}
}
