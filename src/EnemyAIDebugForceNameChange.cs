/*
 * Keeps one scene instance exposing an inspector-set test AI name through getTestAIName,
 * destroying duplicate objects and returning an empty string when no instance exists.
 */
using UnityEngine;

/// <summary>
/// EAI試運転用コンポーネント.
/// </summary>
public class EnemyAIDebugForceNameChange : MonoBehaviour
{
	public static EnemyAIDebugForceNameChange instance;
	[SerializeField]
	private string testAiName = string.Empty;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public static string getTestAIName
	{
		get
		{
			if (instance != null && instance.testAiName != null)
			{
				return instance.testAiName;
			}
			return string.Empty;
		}
	}
}
