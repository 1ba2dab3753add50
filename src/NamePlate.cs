using UnityEngine;

public class NamePlate : MonoBehaviour
{
	ActorCtrl actor;
	//プレイヤーからの距離
	public float near = 10;
	public float far = 40;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}
}
