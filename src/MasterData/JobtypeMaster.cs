using System;

/// <summary>ジョブの種類のマスターデータ</summary>
[Serializable]
public class JobtypeMaster
{
	public int id;
	public string name;
}
