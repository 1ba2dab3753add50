/*
 * Setting rank redraws the stars. Retired hides them all for good, because nothing clears the
 * retired flag. complete only writes the label.
 */
using UnityEngine;

/// <summary>
/// リザルト画面の評価: 星の数 (rank) と達成率の文字 (complete)、リタイアしたときの表示
/// </summary>
public class ResultRankCounter : MonoBehaviour
{
	// 星 (先頭から rank 個を出す)
	public GameObject[] stars;
	public UILabel completeLabel;
	// リタイアしたときに出すもの
	public GameObject retiredObject;

	private int _rank;
	private bool retired;

	public int rank
	{
		get { return _rank; }
		set
		{
			_rank = value;
			UpdateStars();
		}
	}

	public string complete
	{
		set
		{
			if (completeLabel != null)
			{
				completeLabel.text = value;
			}
		}
	}

	/// <summary>
	/// リタイア表示にする (星は出さない)
	/// </summary>
	public void Retired()
	{
		retired = true;
		if (retiredObject != null)
		{
			retiredObject.SetActive(true);
		}
		UpdateStars();
	}

	private void UpdateStars()
	{
		if (stars == null)
		{
			return;
		}
		for (int i = 0; i < stars.Length; i++)
		{
			if (stars[i] != null)
			{
				// Star i is on only when not retired and i < rank. Rank 2 with 3 stars shows stars
				// 0 and 1, and a rank above the array length shows all of them.
				stars[i].SetActive(!retired && i < _rank);
			}
		}
	}
}
