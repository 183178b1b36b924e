/*
 * Best player of the day as kept in PlayerPrefs "BESTSCORE" (JSON); updatedate is DateTime ticks.
 */
[System.Serializable]
public class BestScore
{
	public int score;
	public string nickname;
	public long updatedate;
}
