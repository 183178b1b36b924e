/*
 * Receives promotional platform replies on a persistent GameObject and republishes each one as a
 * static event, which AlvaraPromoEventListener and other code can subscribe to. Each public method
 * is a callback target that raises the event with the matching name, but only if that event has
 * subscribers.
 */
using UnityEngine;
using System;

public class AlvaraPromoManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start rather than Awake, so it stays null until Start has run.
    /// </summary>
    public static AlvaraPromoManager init;

    // Use this for initialization
    void Start()
    {
        init = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static event Action pushInitSuccessEvent;
    public static event Action pushShowSuccessEvent;
    public static event Action<string> getAwardSuccessEvent;
    public static event Action<string> getTaskListSuccessEvent;
    public static event Action<string> AlvaraPromoFailedEvent;

    void Awake()
    {
        // The object is renamed to the class name and kept across scenes, so replies addressed by
        // that name find a receiver after scene changes.
        gameObject.name = GetType().ToString();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 推啦平台连接成功接车方法
    /// </summary>
    public void pushInitSuccess()
    {
        if (pushInitSuccessEvent != null)
        {
            pushInitSuccessEvent();
        }
    }

    /// <summary>
    /// 推啦平台显示成功接车方法
    /// </summary>
    public void pushShowSuccess()
    {
        if (pushShowSuccessEvent != null)
        {
            pushShowSuccessEvent();
        }
    }

    /// <summary>
    /// 发奖成功接车方法
    /// </summary>
    /// <param name="data"></param>
    public void getAwardSuccess(string data)
    {
        if (getAwardSuccessEvent != null)
        {
            getAwardSuccessEvent(data);
        }
    }

    /// <summary>
    /// 任务列表接口取回结果接车方法
    /// </summary>
    /// <param name="data"></param>
    public void getTaskListSuccess(string data)
    {
        if (getTaskListSuccessEvent != null)
        {
            getTaskListSuccessEvent(data);
        }
    }

    /// <summary>
    /// 失败回调函数接车方法
    /// </summary>
    /// <param name="error"></param>
    public void AlvaraPromoFailed(string error)
    {
        if (AlvaraPromoFailedEvent != null)
        {
            AlvaraPromoFailedEvent(error);
        }
    }

}
