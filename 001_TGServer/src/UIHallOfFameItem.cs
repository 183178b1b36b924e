/*
 * Fills one hall-of-fame entry with the date, tank skin icon, flag and nickname. It then animates
 * the kill count from zero up to today's score while the label pulses in size. Two coroutines
 * share the same delay and period so the counting and the pulsing start and stop together.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHallOfFameItem : MonoBehaviour {

    public TextMeshProUGUI DateLabel;
    public Image TankIcon;
    public Image FlagIcon;
    public Text NickLabel;
    public TextMeshProUGUI KillLabel;

    public void InitWithData(RANKLISTDATA.USERDAYRANK data) {
        UpdateUI(data);
    }

    public void UpdateUI(RANKLISTDATA.USERDAYRANK data) {
        // A skin or nation index that is zero, negative or past the end of its table falls back to
        // entry 0.
        if (data.tankskin <= 0 || MonoSingletonBase<GameData>.instance.tankSkinData.dataArray.Length <= data.tankskin) {
            data.tankskin = 0;
        }
        if (data.nation <= 0 || TankClient3.instance.flagIcons.Length <= data.nation) {
            data.nation = 0;
        }

        // gamedate is shown as year.month.day; a missing or shorter one is shown as it is.
        DateLabel.text = data.gamedate == null || data.gamedate.Length < 8 ? data.gamedate : data.gamedate.Substring(0, 4) + "." + data.gamedate.Substring(4, 2) + "." + data.gamedate.Substring(6, 2);

        TankIcon.sprite = AtlasDatabase.instance.GetSkinSprite(MonoSingletonBase<GameData>.instance.tankSkinData.dataArray[data.tankskin].shopIconPath);

        FlagIcon.sprite = TankClient3.instance.flagIcons[data.nation];
        NickLabel.text = data.nickname;

        // Counting lasts about 0.6667 s and starts after 0.5 s; the text refreshes and the label
        // pulses every 0.05 s.
        var period      = 0.6667f;
        var delay       = 1.0f / 2;
        var term        = 0.05f;

        StartCoroutine(crtCountingkillText(data.todayscore, period, delay, term));

        StartCoroutine(crtCountingScale(period, delay, term));
    }

    /// <summary>
    /// After the delay the text updates whenever elapsedTerm reaches term. Resetting it to minus
    /// deltaTime makes the next frame's addition bring it back to zero. Example: a score of 300
    /// shows 150 when half the period has passed. The loop ends before normTime reaches 1, so the
    /// last line sets the exact score.
    /// </summary>
    private IEnumerator crtCountingkillText(int todayscore, float period, float delay, float term) {
        KillLabel.text = "0".ToString();

        yield return new WaitForSeconds(delay);

        var termOp = new WaitForSeconds(term);

        float elapsedTime = 0.0f;
        float elapsedTerm = 0.0f;
        do {
            var normTime = elapsedTime / period;

            if(1.0f <= normTime) {
                break;
            }

            if(term <= elapsedTerm) {
                elapsedTerm = -Time.deltaTime;
                KillLabel.text = Mathf.FloorToInt(todayscore * normTime).ToString();
            }
            yield return null;

            elapsedTime += Time.deltaTime;
            elapsedTerm += Time.deltaTime;

        } while (true);

        KillLabel.text = todayscore.ToString();
    }

    /// <summary>
    /// Scale ramps from 1 to 1.3334 over each term and snaps back once normScale reaches 1. This
    /// repeats until the period ends, and the scale then returns to 1.
    /// </summary>
    private IEnumerator crtCountingScale(float period, float delay, float term) {
        KillLabel.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(delay);

        var lerpTo = Vector3.one * 1.3334f;

        float elapsedTime = 0.0f;
        float elapsedScale = 0.0f;

        do {
            var normTime = elapsedTime / period;

            if (1.0f <= normTime) {
                break;
            }

            var normScale = elapsedScale / term;

            var scale = Vector3.Lerp(Vector3.one, lerpTo, normScale);

            KillLabel.transform.localScale = scale;

            if (1.0f <= normScale) {
                elapsedScale = -Time.deltaTime;
            }
            yield return null;

            elapsedScale += Time.deltaTime;
            elapsedTime += Time.deltaTime;

        } while (true);

        KillLabel.transform.localScale = Vector3.one;
    }
}
