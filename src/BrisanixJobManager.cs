using System.Collections.Generic;
using Worker;

/// <summary>
/// Job levels of the player's classes. A job (JobMaster) is one level of a class (job_type); it is
/// mastered when every skill of the job is learned to its last level, and mastering a level opens
/// the class's next one. classLv[jobType] is the highest level open in each class.
/// UpdateJobState recomputes it after skills change; GetNewUnlockJobs hands out the jobs opened
/// since it was last asked.
/// </summary>
public class BrisanixJobManager : TALDAREN.Singleton<BrisanixJobManager>
{
	public int[] classLv = new int[0];

	private bool isInitialized = false;
	private List<int> newUnlockJobs = new List<int>();

	public void Initialize()
	{
		int maxJobType = 0;
		foreach (JobMaster job in WorkerMasterData.instance.jobMaster.Values)
		{
			if (job.job_type > maxJobType)
			{
				maxJobType = job.job_type;
			}
		}
		classLv = new int[maxJobType + 1];
		newUnlockJobs.Clear();
		isInitialized = false;
	}

	public JobMaster GetJobInfo(int jobID)
	{
		JobMaster job;
		WorkerMasterData.instance.jobMaster.TryGetValue(jobID, out job);
		return job;
	}

	public JobMaster GetJobInfo(int jobType, int lv)
	{
		foreach (JobMaster job in WorkerMasterData.instance.jobMaster.Values)
		{
			if (job.job_type == jobType && job.job_lv == lv)
			{
				return job;
			}
		}
		return null;
	}

	public int GetJobLv(int jobID)
	{
		JobMaster job = GetJobInfo(jobID);
		return job == null ? 0 : job.job_lv;
	}

	/// <summary>
	/// True when the job has skills and all of them are learned to their last level.
	/// </summary>
	public bool IsMaster(int jobID)
	{
		BrisanixSkillManager skills = BrisanixSkillManager.instance;
		bool hasSkill = false;
		foreach (SkillMaster skill in WorkerMasterData.instance.skillMaster.Values)
		{
			if (skill.job_id != jobID)
			{
				continue;
			}
			hasSkill = true;
			if (!skills.IsMaxLv(skill.id))
			{
				return false;
			}
		}
		return hasSkill;
	}

	public void UpdateJobState()
	{
		for (int jobType = 0; jobType < classLv.Length; jobType++)
		{
			int lv = 1;
			JobMaster job = GetJobInfo(jobType, lv);
			while (job != null && IsMaster(job.id) && GetJobInfo(jobType, lv + 1) != null)
			{
				lv++;
				job = GetJobInfo(jobType, lv);
			}
			if (job == null)
			{
				continue;
			}
			// Levels opened after the first computation (once the player's skills are set) are reported once as
			// new jobs.
			if (isInitialized)
			{
				for (int openLv = classLv[jobType] + 1; openLv <= lv; openLv++)
				{
					newUnlockJobs.Add(GetJobInfo(jobType, openLv).id);
				}
			}
			classLv[jobType] = lv;
		}
		isInitialized = true;
	}

	public int[] GetNewUnlockJobs()
	{
		int[] jobs = newUnlockJobs.ToArray();
		newUnlockJobs.Clear();
		return jobs;
	}
}
