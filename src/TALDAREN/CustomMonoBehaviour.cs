/*
 * MonoBehaviour base whose Start and Update hooks do nothing.
 */
using UnityEngine;

namespace TALDAREN
{
	public class CustomMonoBehaviour : MonoBehaviour 
	{
		void Start()
		{

		}

		void Update()
		{

		}
	}
}
