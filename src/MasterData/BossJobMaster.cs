/*
 * Per-job boss movement settings. They switch dodging on or off and give its start range, distance
 * band and interval. They also set whether the boss stops, may stop mid-dodge or turns while
 * stopped. Stop duration and the gap between stops are each an average with a range.
 */
using System;

/// <summary>ボスのジョブごとの行動のマスターデータ</summary>
[Serializable]
public class BossJobMaster
{
	public int job_type;
	public bool avoid_enable;
	public float avoid_start_range;
	public float avoid_min_dist;
	public float avoid_max_dist;
	public float avoid_interval;
	public bool stop_enable;
	public bool stop_in_avoid;
	public bool rotate_in_stop;
	public float stop_time_avg;
	public float stop_time_range;
	public float stop_interval_avg;
	public float stop_interval_range;
}
