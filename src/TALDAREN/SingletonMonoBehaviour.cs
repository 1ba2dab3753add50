/*
 * Supplies a per-type instance that is either found in the scene or attached to a folder child
 * named after the type. SingletonFolder caches the folder found at its path; Unity's null check
 * makes it search again once the folder is destroyed. SetInstance renames a matching child with a
 * trailing underscore, or reuses one already renamed, then adds a T to it. It never creates a
 * GameObject, so without such a child the instance stays null.
 */
using UnityEngine;

namespace TALDAREN
{
	internal static class SingletonFolder
	{
		static private GameObject folderGameObject_;
		static public string folderGameObjectPath = "/scene_singleton";
		static public GameObject folderGameObject
		{
			get
			{
				if ( folderGameObject_ == null )
				{
					folderGameObject_ = GameObject.Find(folderGameObjectPath);
				}
				return folderGameObject_;
			}
		}
	}

	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		static private T _instance;

		static private GameObject lastLoadedObj = null;

		static public void SetInstance()
		{
			_instance = (T)FindObjectOfType(typeof(T));
			if ( _instance == null )
			{
				if ( SingletonFolder.folderGameObject != null )
				{
					GameObject obj = GameObject.Find(SingletonFolder.folderGameObjectPath + '/' + typeof(T).Name);
					if (obj != null)
					{
						// でっかいサイズのシーンの場合、
						// 今回ロードしたシーンのオブジェクトである可能性がある
						// 古いシーンにあるオブジェクトである可能性がある
						// いずれにしろ、退避させて新たに生成させる
						obj.name = typeof(T).Name + '_';
					}
					else
					{
						// 見つからなかったので退避済みの名前で再度探す
						obj = GameObject.Find(SingletonFolder.folderGameObjectPath + '/' + typeof(T).Name + '_');
					}

					if (obj != null)
					{
						_instance = obj.AddComponent<T>();
					}
				}
			}
		}

		static public bool isInstanciated
		{
			get
			{
				// While the marker object exists, a missing instance is not searched for again
				// here; the marker is created if absent, so a new lookup happens only after it is
				// destroyed.
				if ( ( _instance == null ) && ( lastLoadedObj == null ) )
				{
        			SetInstance();
				}
				if ( lastLoadedObj == null )
				{
					string lastLoadedObjName = "_SingletonMonoBehaviourSceneID";
					GameObject obj = GameObject.Find(lastLoadedObjName);
					lastLoadedObj = (obj!=null)? obj : new GameObject(lastLoadedObjName);
				}
				return ( _instance != null );
			}
		}


		static public T instance
		{
			get
			{
				if ( _instance == null )
				{
				    SetInstance();
				}
				return _instance;
			}
		}
	}
}
