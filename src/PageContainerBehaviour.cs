/*
 * Empty MonoBehaviour base class; the edit-skill page-2 container derives from it.
 */
using UnityEngine;

public class PageContainerBehaviour : MonoBehaviour {

}
