/*
 * Fills one row of the expanded ranking: a medal image for the top three ranks, a number for the
 * rest, and the nickname, score and profile picture.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UIRankExpandCellView : EnhancedScrollerCellView
{
    public Text nickname;
    public Text killcount;
    public Image profilepic;
    public Text rankText;
    public Image rankImage;
    public Sprite[] rankImages;

    public void SetData(FRIENDSCOREDATA.FRIEND_ITEM data, int rank)
    {
        // rank is zero-based: 0 to 2 pick rankImages[rank], so three sprites are needed, and rank
        // 3 is shown as "4".
        if(rank < 3)
        {
            rankImage.sprite = rankImages[rank];
            rankImage.enabled = true;
            rankText.enabled = false;
        }
        else
        {
            rankImage.enabled = false;
            rankText.enabled = true;
            rankText.text = (rank+1).ToString();
        }
        

        nickname.text = data.nickname;
        killcount.text = data.bestscore.ToString();
        
        

        WebImageCache.GetSprite(data.picture_url, ref profilepic, false);
    }
}
