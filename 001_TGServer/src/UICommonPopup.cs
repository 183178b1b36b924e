/*
 * Common dialog that shows a message with one of four button layouts chosen by CommonPopupType,
 * and resizes its background to the given height. Button clicks and the YESNO_TIMER countdown
 * report a bool through the callback passed to Open. Without a callback, only OK and the timeout
 * close the popup themselves. UpdateLogic ticks the countdown once per elapsed second and shows
 * the remaining seconds under the message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UICommonPopup : UIPopupDlg
{
    public RectTransform backgroundPanel;
    
    public Button btnOK;
    public Button btnYES;
    public Button btnNO;

    public Text textMessageBox;

    /// <summary>
    /// Gets true for OK or YES and false for NO or timeout; when it is set, this class does not
    /// close the popup on OK or timeout.
    /// </summary>
    private Action<bool> callback;

    float timer = 0f;
    int lastTime = 0;

    private string currentMessage;
    private CommonPopupType currentType;

    public override void AwakeLogic()
    {
        base.AwakeLogic();

        if (null != btnOK)
            btnOK.onClick.AddListener(OnClickOK);

        if (null != btnYES)
            btnYES.onClick.AddListener(OnClickYES);

        if (null != btnNO)
            btnNO.onClick.AddListener(OnClickNO);
    }

    public void Open(CommonPopupType pType, string msg, float height = 100, Action<bool> onResult = null, float timerClose = 5f) {
        // Truncated to whole seconds, so 5.7 becomes 5; a value under 1 leaves lastTime at 0, and
        // the countdown never fires.
        lastTime = (int)timerClose;
        timer = 0f;
        currentMessage = msg;
        currentType = pType;
        callback = onResult;
        textMessageBox.text = msg;
        
        Vector2 sized = backgroundPanel.sizeDelta;
        sized.y = height;
        backgroundPanel.sizeDelta = sized;

        if(pType == CommonPopupType.SIMPLE)
        {
            btnOK.gameObject.SetActive(true);
            btnYES.gameObject.SetActive(false);
            btnNO.gameObject.SetActive(false);
        }
        else if(pType == CommonPopupType.YESNO)
        {
            btnOK.gameObject.SetActive(false);
            btnYES.gameObject.SetActive(true);
            btnNO.gameObject.SetActive(true);
        }
        else if (pType == CommonPopupType.YESNO_TIMER)
        {
            btnOK.gameObject.SetActive(false);
            btnYES.gameObject.SetActive(true);
            btnNO.gameObject.SetActive(true);
            textMessageBox.text = currentMessage + "\n" + lastTime;
        }
        else if(pType == CommonPopupType.WAITING)
        {
            btnOK.gameObject.SetActive(false);
            btnYES.gameObject.SetActive(false);
            btnNO.gameObject.SetActive(false);
        }

        Open();
    }

    public override void UpdateLogic()
    {
        if(currentType == CommonPopupType.YESNO_TIMER)
        {
            timer += Time.deltaTime;

            // Subtracting 1 instead of resetting to zero keeps the leftover time, so ticks stay
            // aligned to whole seconds.
            if(timer >= 1f)
            {
                timer -= 1f;
                if (lastTime > 0)
                {
                    lastTime -= 1;
                    // Example: timerClose 3 shows 3, then 2, then 1, and on the third tick it
                    // calls callback(false) instead of showing 0.
                    if(lastTime == 0) //끝
                    {
                        if (callback != null)
                            callback(false); //강제취소
                        else
                            Close();
                    }
                    else //계속 진행
                    {
                        textMessageBox.text = currentMessage + "\n" + lastTime;
                    }
                }
            }
        }

        base.UpdateLogic();
    }

    public override void Open()
    {
        base.Open();
    }

    public override bool Close()
    {
        return base.Close();
    }

    public override void Open_End()
    {
        base.Open_End();
    }

    public override void StartLogic()
    {
        base.StartLogic();
    }

    private void OnClickOK()
    {
        if (callback != null)
            callback(true);
        else
            Close();
    }
    /// <summary>
    /// Without a callback, YES and NO do nothing.
    /// </summary>
    private void OnClickYES()
    {
        if (callback != null)
            callback(true);
    }
    private void OnClickNO()
    {
        if (callback != null)
            callback(false);
    }
}
