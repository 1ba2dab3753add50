/*
 * Component holding a list of UI atlases, set in the Unity inspector.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アトラスの関連付けをするコンポーネント
/// </summary>
public class AtlasAttachment : MonoBehaviour
{
	public List<UIAtlas> atlases;
}
