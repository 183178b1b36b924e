/*
 * Shows the user's past daily record results in date order. Open clears the layout and splits a
 * stored string into JSON records. It sorts them by the date in their gamedate field and creates
 * one item prefab per record under a flow layout.
 */
using EnhancedUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class UIHallOfFameDlg : UIPopupDlg
{
    /// <summary>
    /// Pairs a parsed date with the record's position in the unsorted array, so sorting reorders
    /// indices instead of the records themselves.
    /// </summary>
    private class UserDayRankSorting
    {
        public System.DateTime dateTime;
        public int index;
    }

    public GameObject FameItemPrefab;
    public FlowLayoutGroup LayoutRoot;

    public override void AwakeLogic() {
        btnClose.onClick.AddListener(
            () => Close()
        );
        
        base.AwakeLogic();
    }

    public override void StartLogic()
    {
        base.StartLogic();
    }

    public override void Open()
    {
        base.Open();
        onInit();
    }

    /// <summary>
    /// With an empty stored string nothing runs, and any items already in the layout stay.
    /// </summary>
    private void onInit() {
        string json = MonoSingletonBase<GameData>.instance.userData.UserDayRankJson;

        if(!string.IsNullOrEmpty(json)) {
            var datas = json.Split(new string[] { "$#,#$" }, System.StringSplitOptions.None);
            var user = new RANKLISTDATA.USERDAYRANK[datas.Length];

            List<UserDayRankSorting> dataSort = new List<UserDayRankSorting>();

            for (int i = 0; i < datas.Length; ++i) {
                user[i] = JsonUtility.FromJson<RANKLISTDATA.USERDAYRANK>(datas[i]);
                
                try {
                    // The first eight characters of gamedate are read as year, month and day, e.g.
                    // "20170512" becomes "2017-05-12". A short or unparsable value falls back to a
                    // fixed date, so the record still appears.
                    dataSort.Add(new UserDayRankSorting() { dateTime = System.DateTime.Parse(user[i].gamedate.Substring(0, 4) + "-" + user[i].gamedate.Substring(4, 2) + "-" + user[i].gamedate.Substring(6, 2)), index = i });
                }
                catch (System.Exception ) {
                    dataSort.Add(new UserDayRankSorting() { dateTime = System.DateTime.Parse("2017-05-01"), index = i });
                }
            }

            // Oldest first. List.Sort is not stable, so records with equal dates may come out in
            // any order.
            dataSort.Sort(
                (UserDayRankSorting lhs, UserDayRankSorting rhs) =>
                {
                    return lhs.dateTime.CompareTo(rhs.dateTime);
                }
            );

            var userDayRanks = new RANKLISTDATA.USERDAYRANK[datas.Length];

            // Rebuilds the record array in sorted order by following each sorted entry's index
            // back into the parsed array.
            for(int i = 0; i < datas.Length; ++i) {
                userDayRanks[i] = user[dataSort[i].index];
            }

            onUpdateUI(userDayRanks);
        }
    }

    private void onUpdateUI(RANKLISTDATA.USERDAYRANK[] userDayRanks) {
        onResetUI();

        for (int index = 0; index < userDayRanks.Length; ++index) {
            var itemObject = Instantiate(FameItemPrefab);

            itemObject.transform.SetParent(LayoutRoot.transform);
            itemObject.transform.localScale = Vector3.one;
            
            var item = itemObject.GetComponent<UIHallOfFameItem>();
            item.InitWithData(userDayRanks[index]);
        }

        // With more than three records, an empty GameObject is placed at sibling position 3, right
        // after the first three items, as an extra child of the flow layout.
        if(userDayRanks.Length > 3) {
            var pushingItem = new GameObject("_PushingItem");

            pushingItem.transform.SetParent(LayoutRoot.transform, true);
            pushingItem.transform.SetSiblingIndex(3);
        }
    }

    /// <summary>
    /// Children are gathered before any are destroyed. Destroy takes effect at frame end, so each
    /// old item is first taken out of the layout, leaving only the new ones beside the spacer.
    /// </summary>
    private void onResetUI() {
        List<GameObject> childs = new List<GameObject>();
        foreach(Transform child in LayoutRoot.transform) {
            childs.Add(child.gameObject);
        }

        for(int index = 0; index < childs.Count; ++index) {
            childs[index].transform.SetParent(null);
            Destroy(childs[index]);
        }
    }

    public override bool Close()
    {
        return base.Close();
    }
}
