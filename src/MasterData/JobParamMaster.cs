/*
 * Job parameter row that holds only an id.
 */
using System;

/// <summary>ジョブのパラメータのマスターデータ</summary>
[Serializable]
public class JobParamMaster
{
	public int id;
}
