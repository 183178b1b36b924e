/*
 * One row of a ranking list. SetRank fills the rank, kill count, name and optional flag, and
 * colors them for the local player or for others. Hide turns all four elements off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITopRank : MonoBehaviour
{
	public Image imgFlag;
	public Text KillCount;
	public Text PlayerName;
	public Text RankText;
	
	RectTransform thisTransform;
	
	public Color topPlayerColor;
	public Color myPlayerColor;
	
	void Awake()
	{
		thisTransform = GetComponent<RectTransform>();
	}
	
	public void Hide()
	{
		imgFlag.enabled = false;
        KillCount.enabled = false;
        PlayerName.enabled = false;
        RankText.enabled = false;
	}
	
	public void SetRank(int rank, int killcount, Sprite sprFlag, string nickname
		, bool isLocalPlayer = false, bool playerinrank = false)
	{
        KillCount.enabled = true;
        PlayerName.enabled = true;
        RankText.enabled = true;
        // A null sprite hides the flag instead of showing an empty image.
        if (null != sprFlag)
        {
            imgFlag.enabled = true;
            imgFlag.sprite = sprFlag;
        }
        else
        {
            imgFlag.enabled = false;
        }
		
		if(isLocalPlayer)
			RankText.color = KillCount.color = PlayerName.color = myPlayerColor;
		else
			RankText.color = KillCount.color = PlayerName.color = topPlayerColor;
			
		// 자신의 Rank가 1위 이상인 경우
        if(rank > -1)
        {
            // rank is zero-based, so 0 shows "1"; -1 or below shows "-".
            RankText.text = (rank + 1).ToString();
        }
        else
        {
            RankText.text = "-";
        }

        KillCount.text = killcount.ToString();
        PlayerName.text = nickname;
    }
}
