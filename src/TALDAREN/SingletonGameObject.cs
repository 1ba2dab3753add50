/*
 * The first instance of T keeps its object alive across scene loads. Any later one destroys its
 * own GameObject in Awake when more than one T exists.
 */
using UnityEngine;


namespace TALDAREN
{
    public class SingletonGameObject<T> : SingletonMonoBehaviour<T>
        where T : MonoBehaviour
    {
        public SingletonGameObject()
        {

        }

        private void Awake()
        {
            if (FindObjectsOfType(typeof(T)).Length > 1)   
            {
                DestroyImmediate(gameObject);   
            }
            else
            {
                DontDestroyOnLoad(SingletonMonoBehaviour<T>.instance.gameObject);   
            }
        }


       
    }
}
