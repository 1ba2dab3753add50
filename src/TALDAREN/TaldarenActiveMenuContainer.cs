/*
 * On Start, registers this object's UIWidget and the four serialized anchor offsets with
 * GameController; without a UIWidget nothing is registered.
 */
using UnityEngine;

namespace TALDAREN
{
    public class TaldarenActiveMenuContainer : MonoBehaviour
    {
        [SerializeField]
        int[] objectEditMode_AnchorsOffset = new int[4];

	void Start () {
            
            UIWidget curWidget = GetComponent<UIWidget>();
            if( null!= curWidget )
            {   
                SingletonMonoBehaviour<GameController>.instance.SetActiveMenuContainer( curWidget , objectEditMode_AnchorsOffset );
            }

        }
    }
}
