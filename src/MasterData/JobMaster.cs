/*
 * Job row: id, type, level and prerequisite job IDs. The prerequisites start as an empty array,
 * not null.
 */
using System;

/// <summary>ジョブのマスターデータ</summary>
[Serializable]
public class JobMaster
{
	public int id;
	/// <summary>BrisanixJobType</summary>
	public int job_type;
	public int job_lv;
	/// <summary>このジョブを開くのに要るジョブのID</summary>
	public int[] need_job_ids = new int[0];
}
