using System.Collections.Generic;
using TALDAREN;

/// <summary>
/// Active skill sets kept per deck slot and job while the my page is open, so switching a deck's
/// job back brings back the skills it had for that job. Cleared when the page closes.
/// </summary>
public class MyPageSkillSetCache : Singleton<MyPageSkillSetCache>
{
	private Dictionary<KeyValuePair<int, BrisanixJobType>, int[]> skillSets = new Dictionary<KeyValuePair<int, BrisanixJobType>, int[]>();

	public void Store(int slotID, BrisanixJobType jobType, int[] skillIDs)
	{
		var key = new KeyValuePair<int, BrisanixJobType>(slotID, jobType);
		if (skillIDs == null)
		{
			skillSets.Remove(key);
			return;
		}
		skillSets[key] = (int[])skillIDs.Clone();
	}

	/// <summary>
	/// A copy of the stored set, or null when none was stored for this slot and job.
	/// </summary>
	public int[] Resotre(int slotID, BrisanixJobType jobType)
	{
		int[] skillIDs;
		if (!skillSets.TryGetValue(new KeyValuePair<int, BrisanixJobType>(slotID, jobType), out skillIDs))
		{
			return null;
		}
		return (int[])skillIDs.Clone();
	}

	public void Clear()
	{
		skillSets.Clear();
	}
}
