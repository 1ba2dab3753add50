/*
 * Gives each component type T one lazily obtained instance. The instance getter first searches
 * loaded objects for a T. If none exists, it reuses or creates a GameObject named "(auto)" plus
 * the type name, parented under the shared singleton folder when that folder exists, and adds a T
 * to it. The result is cached in a static field per T. isInstanciated only checks that field and
 * never creates anything.
 */
using UnityEngine;

namespace TALDAREN
{
	public class AutoSingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		static private T _instance;
		static public bool isInstanciated
		{
			get
			{
                return ( AutoSingletonMonoBehaviour<T>._instance != null );
			}
		}


		static public T instance
		{
			get
			{
				if( AutoSingletonMonoBehaviour<T>._instance == null )
				{
	        		AutoSingletonMonoBehaviour<T>._instance = (T)FindObjectOfType(typeof(T));
					if( AutoSingletonMonoBehaviour<T>._instance == null )
					{
		        		string objName = "(auto)" + typeof(T).ToString();
						GameObject obj = null;
						if( SingletonFolder.folderGameObject != null )
						{
							obj = GameObject.Find(SingletonFolder.folderGameObjectPath+'/'+objName);
						}
						if ( obj == null )
						{
							obj = new GameObject();
							obj.name = objName;
							
							if (SingletonFolder.folderGameObject != null)
							{
								obj.transform.parent = SingletonFolder.folderGameObject.transform;
							}
						}

						if (obj != null)
						{
                            AutoSingletonMonoBehaviour<T>._instance = obj.AddComponent<T>();
						}
					}
				}

				return AutoSingletonMonoBehaviour<T>._instance;
			}
		}
	}
}
