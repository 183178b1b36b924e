/*
 * Friend-list row that shows a friend's nickname, best kill count and web-cached profile image
 * from a FRIENDITEM. Clicking it opens that friend's profile, unless the row's check toggle is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIFriendCellView : MonoBehaviour, IPointerClickHandler
{
    public Image ProfileImg;
    public Image GenderImg;
    public Text NickText;
    public Text KillText;
    public Toggle CheckToggle;
    public FRIENDRANKDATA.FRIENDITEM lastdata;

    void OnEnable() {

    }
    void OnDisable()
    {

    }

    public void SetData(FRIENDRANKDATA.FRIENDITEM data)
    {
        lastdata = data;
        NickText.text = data.nickname;
        KillText.text = MonoSingletonBase<GameData>.instance.GetLanguage("FRIENDPOP_LIST_BESTKILL_COUNT") + data.bestscore.ToString();

        WebImageCache.GetSprite(data.imgurl, ref ProfileImg, false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CheckToggle.IsActive())
            return;

        UIFriendPopup.instance.OpenProfile(lastdata);
    }
}
