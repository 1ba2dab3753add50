/*
 * Event row holding an event id and the prefab name of its pixie model.
 */
using System;

/// <summary>イベントのマスターデータ</summary>
[Serializable]
public class EventMaster
{
	[Serializable]
	public class PixieModel
	{
		public string prefabs;
	}

	public uint event_id;
	public PixieModel pixie_model;
}
