/*
 * Shows stacked notifications pulled from a pool at the top of the screen. Open fills in text or
 * image content, pushes every visible notification up by one slot, and starts a coroutine. That
 * coroutine waits for the open animation, holds for showPeriod seconds, triggers the close
 * animation and then closes. The static AllNotify queue is shared by all instances and lists
 * visible notifications oldest first, while LateUpdate eases each one toward its target offset
 * every frame. Close removes the instance from the queue and despawns it to the pool, and
 * ResetAllNotify despawns all queued ones at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

//게임 전체에서 사용하는 상단 공통 노티 메세지
public class UICommonNotification : UIPopupDlg
{
    public RectTransform RTTrans;
    public RectTransform RegionTrans;
    /// <summary>
    /// Shared by every instance, oldest at the head; PullOlders reads this order to assign stacking
    /// slots, and DequeueNoti rebuilds it without the closing entry.
    /// </summary>
    public static Queue<UICommonNotification> AllNotify = new Queue<UICommonNotification>();
    public LocalizeImage LocImage;
    public LocalizeTMPText LocText;
    private Image imageComponent;
    private TextMeshProUGUI textComponent;

    private NotificationType currentType;

    /// <summary>
    /// Stacking offset set by PullOlders; LateUpdate eases anchoredPosition.y toward this plus
    /// targetHoldOffsetY.
    /// </summary>
    private float targetOffsetY;
    private float targetHoldOffsetY;

    /// <summary>
    /// Despawns every queued notification back to the pool, then empties the queue so the next Open
    /// stacks from slot zero.
    /// </summary>
    public static void ResetAllNotify() {
        foreach (UICommonNotification uiNot in AllNotify) {
            TankClient3.instance.CommonNotificationPool.FastDespawn(uiNot.gameObject);
        }
        AllNotify.Clear();
    }

    public float TargetOffsetY {
        set {
            targetOffsetY = value;
        }
    }

    public override void AwakeLogic()
    {
        base.AwakeLogic();
        imageComponent = LocImage.GetComponent<Image>();
        textComponent = LocText.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Assigns slots by age: with three queued, the oldest gets 3 region heights, the next 2 and
    /// the newest 1, leaving slot 0 for the notification now opening.
    /// </summary>
    void PullOlders() {
        if (AllNotify.Count <= 0) return;
        int nowIndex = AllNotify.Count;
        foreach (UICommonNotification nextOne in AllNotify) {
            nextOne.TargetOffsetY = RegionTrans.sizeDelta.y * nowIndex;
            nowIndex--;
        }
    }

    public void Open(string locKey, Color contentsColor, float showPeriod = 3f, NotificationType pType = NotificationType.LOCTEXT, float scale = 1f, float holdOffsetY = 0f){
        PullOlders();
        Vector2 holder = Vector2.zero;
        // Starts at the hold offset with a zero stacking offset, so the new notification sits in
        // the bottom slot.
        holder.y = targetHoldOffsetY = holdOffsetY;
        RTTrans.anchoredPosition = holder;
        targetOffsetY = 0f;
	RTTrans.localScale = Vector3.one * scale;
        currentType = pType;
        imageComponent.color = contentsColor;
        textComponent.color = contentsColor;
        switch (pType)
        {
        case NotificationType.LOCTEXT:
            LocImage.gameObject.SetActive(false);
            LocText.gameObject.SetActive(true);
            LocText.ForceKeyChange(locKey);
            break;
        case NotificationType.KEYISTEXT:
            LocImage.gameObject.SetActive(false);
            LocText.gameObject.SetActive(true);
            LocText.ThisText.text = locKey;
            break;
        case NotificationType.LOCIMAGE:
            LocText.gameObject.SetActive(false);
            LocImage.gameObject.SetActive(true);
            LocImage.ForceKeyChange(locKey);
            break;
        default:
            break;
        }
        Open();
        StartCoroutine(UpdateLogic(showPeriod));
        // Enqueued only after PullOlders has run, so the new notification does not push itself up.
        AllNotify.Enqueue(this);
    }

    void LateUpdate() {
        Vector2 tAnchor = RTTrans.anchoredPosition;
        // The lerp factor scales with smoothed frame time, so easing speed stays roughly
        // frame-rate independent; at 60 fps it is about 0.032 per frame.
        float dt = 1.9f * Time.smoothDeltaTime;
        tAnchor.y = Mathf.Lerp(tAnchor.y, targetOffsetY + targetHoldOffsetY, dt);
        RTTrans.anchoredPosition = tAnchor;
    }

    IEnumerator UpdateLogic(float showPeriod = 3f)
    {

        // Waits until animator layer 0 is in the OpenPopup state, is not transitioning into it,
        // and has reached normalizedTime 1.
        while (Application.isPlaying)
        {
            if (!m_animator.GetAnimatorTransitionInfo(0).IsName("OpenPopup"))
            {
                if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("OpenPopup"))
                {
                    if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                    {
                        break;
                    }
                }
            }

            yield return null;
        }

        yield return new WaitForSeconds(showPeriod);

        // The second loop applies the same three checks to the CloseNotify state before Close
        // runs.
        m_animator.SetTrigger("CloseNotify");

        while (Application.isPlaying)
        {
            if (!m_animator.GetAnimatorTransitionInfo(0).IsName("CloseNotify"))
            {
                if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("CloseNotify"))
                {
                    if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                    {
                        break;
                    }
                }
            }

            yield return null;
        }

        Close();
    }

    public override void Open()
    {
        base.Open();
    }
    void DequeueNoti() {
        // Rebuilds the queue without this instance because Queue cannot remove a middle element;
        // the others keep their order.
        AllNotify = new Queue<UICommonNotification>(AllNotify.Where(n => n != this));
        TankClient3.instance.CommonNotificationPool.FastDespawn(this.gameObject);
    }
    public override bool Close()
    {
        DequeueNoti();
        m_state = eSTATE.close;
        return true;
    }

    public override void Open_End()
    {
        base.Open_End();
    }

    public override void StartLogic()
    {
        base.StartLogic();
    }
}
