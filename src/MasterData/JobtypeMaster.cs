/*
 * Job type row: id, name and two values used for DPS calculation.
 */
using System;

/// <summary>ジョブの種類のマスターデータ</summary>
[Serializable]
public class JobtypeMaster
{
	public int id;
	public string name;
	/// <summary>DPS計算用のダメージ倍率</summary>
	public float job_dps_damageboost;
	/// <summary>DPS計算用の平均モーションフレーム数</summary>
	public float job_dps_avg_motion_frame;
}
