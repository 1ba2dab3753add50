/*
 * Keeps one scene-wide canvas that builds the head-top status icons for battle characters from a
 * prefab array, parents them and writes their name label. Icons join and leave a shared list
 * through RegisterStatusIcon and UnregisterStatusIcon, and ChangeStatusIconPosition walks that
 * list to move every icon to its current screen position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 戦闘画面の uGUI キャンバス: キャラの頭上に出すステータスアイコン (名前・HP) を種類ごとのプレハブから作り、一覧で持つ
/// </summary>
public class CanvasManager : MonoBehaviour
{
	public enum IconType
	{
		Player,
		Enemy,
		Boss,
		GuildBoss,
		Institution,
	}

	public static CanvasManager instance { get; private set; }

	// IconType の順に並べたアイコンのプレハブ
	public GameObject[] statusIconPrefabs;
	// アイコンを置く親 (無ければこのキャンバスの下)
	public Transform statusIconParent;

	public List<StatusIconCtrl> statusIconList = new List<StatusIconCtrl>();

	void Awake()
	{
		// The last CanvasManager to wake becomes the instance, and OnDestroy clears it only if it
		// still points to this one.
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// root の頭上についてまわる type のアイコンを作り、名前を出す. プレハブが無ければ null
	/// </summary>
	public GameObject CreateStatusIcon(Transform root, CharacterStatus status, string name, IconType type)
	{
		int index = (int)type;
		// The prefab index is the IconType value, so statusIconPrefabs must follow the enum order;
		// a short array or an empty slot returns null instead of throwing.
		if (statusIconPrefabs == null || index >= statusIconPrefabs.Length || statusIconPrefabs[index] == null)
		{
			return null;
		}
		GameObject icon = Instantiate(statusIconPrefabs[index]) as GameObject;
		icon.transform.SetParent(statusIconParent != null ? statusIconParent : transform, false);
		StatusIconCtrl ctrl = icon.GetComponent<StatusIconCtrl>();
		if (ctrl != null)
		{
			ctrl.root = root;
		}
		Transform namePlate = icon.transform.Find("Panel/NamePlate");
		if (namePlate != null)
		{
			Text text = namePlate.GetComponent<Text>();
			if (text != null)
			{
				text.text = name;
			}
		}
		return icon;
	}

	public void RegisterStatusIcon(StatusIconCtrl icon)
	{
		if (!statusIconList.Contains(icon))
		{
			statusIconList.Add(icon);
		}
	}

	public void UnregisterStatusIcon(StatusIconCtrl icon)
	{
		statusIconList.Remove(icon);
	}

	/// <summary>
	/// カメラが変わったあと、すべてのアイコンを今の画面位置に置き直す
	/// </summary>
	public void ChangeStatusIconPosition()
	{
		// The loop runs over a copy, so an icon that registers or unregisters during UpdatePos
		// does not break the enumeration.
		foreach (StatusIconCtrl icon in statusIconList.ToArray())
		{
			// A destroyed Unity object compares equal to null, so icons destroyed without
			// unregistering are skipped.
			if (icon != null)
			{
				icon.UpdatePos();
			}
		}
	}
}
