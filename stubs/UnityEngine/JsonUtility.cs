// Stands in for the Unity engine's JsonUtility and ISerializationCallbackReceiver, on Newtonsoft.Json with the engine's field rules.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		// Public fields and [SerializeField] fields, never properties or [NonSerialized] fields; the callbacks run around it.
		class FieldResolver : DefaultContractResolver
		{
			/// <summary>
			/// Fields of nested class types are written whether or not those classes carry
			/// [Serializable], which the engine requires before it writes them.
			/// </summary>
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsNotSerialized || field.IsInitOnly)
						{
							continue;
						}
						if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
						{
							members.Add(field);
						}
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return contract;
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};

		public static string ToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, settings);
		}

		/// <summary>
		/// No type check is made here, so types derived from the engine's Object, such as
		/// MonoBehaviour, are created like any class, where the engine refuses them.
		/// </summary>
		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}
	}
}
