/*
 * Shows one status icon at a time, advancing round-robin through the 29 conditions at most once
 * per second to the next one the status reports and that has a non-empty icon name; it hides the
 * sprite when none match or no status is set.
 */
using UnityEngine;

public class NGUIStatusIcon : MonoBehaviour
{
	const int ConditionCount = 29;

	/// <summary>
	/// Indexed by condition value, so it needs at least 29 entries.
	/// </summary>
	public string[] iconNames;
	[System.NonSerialized]
	public CharacterStatus status;

	UISprite sprite;
	ActorCtrl actorCtrl;
	int current = 0;
	float timer = 0.0f;
	readonly float ChangeCondition = 1f;

	void Awake()
	{
		sprite = GetComponent<UISprite>();
	}


	void Update()
	{
		if( status == null )
		{
			if( sprite.enabled == true )
			{
				sprite.spriteName = null;
				sprite.enabled = false;
			}
			return;
		}

		timer += Time.deltaTime;
		if( timer > ChangeCondition )
		{
			timer = 0f;
		} else
		{
			return;
		}

		bool isNull = true;
		if( status != null )
		{
			for( int counter = 0; counter < ConditionCount; counter++ )
			{
				// The search starts after the icon shown last, so active conditions take turns;
				// condition 0 is checked last.
				current = ( current + 1 ) % ConditionCount;
				if( status.CheckCondition( (CommonDefine.Condition)current ) == true && string.IsNullOrEmpty( iconNames[current] ) == false )
				{
					if( sprite != null )
					{
						sprite.enabled = true;
						sprite.spriteName = iconNames[current];
						isNull = false;
						break;
					}
				}
			}
		}

		if( isNull == true )
		{
			if( sprite != null )
			{
				sprite.spriteName = null;
				sprite.enabled = false;
			}
		}
	}

	public void SetMyInfo( CharacterStatus status )
	{
		this.status = status;
	}

}
