/*
 * The friends' score ranking panel has a compact view of up to six profile pictures and an
 * expanded EnhancedScroller list, switched by two buttons. Both views are fed by the last friend
 * list received. UpdateMyScore edits an entry in that list, sorts it again and refreshes the
 * panel. Expanding and collapsing also fire animator triggers on MainUI and on the tank root's
 * parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UIRankingWindow : MonoBehaviour, IEnhancedScrollerDelegate
{
    public Button ToggleExpandSimple;
    public Button ToggleExpandExpand;
    public Button InviteButton;

    public Animator ThisAnimator;

    public GridLayoutGroup FriendItemsSimpleGridGroup;
    public GridLayoutGroup FriendItemsExpandGridGroup;

    public GameObject SimpleRoot;
    public GameObject[] userSimpleGO;
    public Image[] userSimplePic;

    public GameObject ExpandRoot;
    public GameObject[] userExpandGO;
    public Image[] userExpandPic;
    public Text[] userExpandNickname;
    public Text[] userExpandKillcount;

    public EnhancedScroller scroller;
    public UIRankExpandCellView cellViewPrefab;

    private bool isExpand = false;

    private bool scrollerInit = false;

    private List<FRIENDSCOREDATA.FRIEND_ITEM> lastData = null;

    private void Awake()
    {
        ToggleExpandSimple.onClick.AddListener(OnClickToggleExpand);
        ToggleExpandExpand.onClick.AddListener(OnClickToggleExpand);
        InviteButton.onClick.AddListener(OnClickInvite);

        // ExpandRoot stays active for the first five frames, so its layout and scroller run while
        // visible; Start then hides it.
        ExpandRoot.SetActive(true);
    }

    IEnumerator Start()
    {
        scroller.Delegate = this;

        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        ExpandRoot.SetActive(false);
        // The starting interactable states match isExpand being false, so only the expand button
        // responds.
        ToggleExpandSimple.interactable = true;
        ToggleExpandExpand.interactable = false;
    }

    public void OnClickToggleExpand()
    {
        // Both buttons share this handler; each click flips the state, and only the button for the
        // other view stays clickable.
        isExpand = !isExpand;

        ToggleExpandSimple.interactable = !isExpand;
        ToggleExpandExpand.interactable = isExpand;

        if (isExpand)
        {
            // Reloading asks the delegate methods below for the count and cells again, so the list
            // shows the current lastData.
            scroller.ReloadData();
            scrollerInit = true;

            ExpandRoot.SetActive(true);
            SimpleRoot.SetActive(false);

            ThisAnimator.SetTrigger("RankingMain_Detail_China");

            MonoSingletonBase<MainUI>.instance.GetComponent<Animator>().SetTrigger("MainUIAnim_RakingExpand");
            MonoSingletonBase<MainUI>.instance.tankRoot.parent.GetComponent<Animator>().SetTrigger("TankRootRoot_RankingExpand");
        }
        else
        {
            ExpandRoot.SetActive(false);
            SimpleRoot.SetActive(true);

            ThisAnimator.SetTrigger("RankingMain_Simple");

            MonoSingletonBase<MainUI>.instance.GetComponent<Animator>().SetTrigger("MainUIAnim_Default");
            MonoSingletonBase<MainUI>.instance.tankRoot.parent.GetComponent<Animator>().SetTrigger("TankRootRoot_Default");
        }
    }

    public void OnClickInvite()
    {
        AlvaraHandler.AlvaraFriendClickShare();
    }

    /// <summary>
    /// Finds the first friend with a matching uid and updates its best score, and its nickname only
    /// when one is given. The list is then sorted by numeric score, highest first, with unparsable
    /// scores counting as 0. Example: "120", "abc", "95" becomes 120, 95, abc. Nothing happens
    /// before a list has arrived.
    /// </summary>
    public void UpdateMyScore(string uid, string nickname, string bestScore)
    {
        if (lastData != null)
        {
            foreach (FRIENDSCOREDATA.FRIEND_ITEM friend in lastData)
            {
                if (friend.muid == uid)
                {
                    if (nickname != null)
                    {
                        friend.nickname = nickname;
                    }
                    friend.bestscore = bestScore;
                    break;
                }
            }

            lastData.Sort((f1, f2) =>
            {
                int n1;
                int.TryParse(f1.bestscore, out n1);
                int n2;
                int.TryParse(f2.bestscore, out n2);

                return n2.CompareTo(n1);
            });

            UpdateRankingInfo(lastData);
        }
    }

    /// <summary>
    /// Keeps the caller's list itself, so later UpdateMyScore calls sort and edit that same list.
    /// The grid needs at least six children and the simple arrays six entries. Only the compact
    /// view refreshes here; the expanded list picks up the data on its next reload.
    /// </summary>
    public void UpdateRankingInfo(List<FRIENDSCOREDATA.FRIEND_ITEM> friendrank)
    {
        lastData = friendrank;

        var cellInfosCount = friendrank.Count;

        for (int index = 0; index < 6; ++index )
        {
            Transform child = FriendItemsSimpleGridGroup.transform.GetChild(index);
            if (index < cellInfosCount)
            {
                userSimpleGO[index].SetActive(true);
                WebImageCache.GetSprite(friendrank[index].picture_url, ref userSimplePic[index], false);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }
    #region LIST VIEW DELEGATE METHODS
    int IEnhancedScrollerDelegate.GetNumberOfCells(EnhancedScroller scroller)
    {
        // Zero cells until the first list arrives.
        return lastData == null ? 0 : lastData.Count;
    }

    float IEnhancedScrollerDelegate.GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row is a fixed 95 units tall.
        return 95.0f;
    }

    EnhancedScrollerCellView IEnhancedScrollerDelegate.GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The scroller hands back a recycled or new cell of the prefab, and the data index doubles
        // as the rank.
        UIRankExpandCellView cellView = scroller.GetCellView(cellViewPrefab) as UIRankExpandCellView;
        cellView.name = "Cell " + dataIndex.ToString();

        cellView.SetData(lastData[dataIndex], dataIndex);

        return cellView;
    }
    #endregion
}
