/*
 * Logs the promotional task platform's results by subscribing to the static events of
 * AlvaraPromoManager while this component is enabled. Each handler writes a fixed line to the Unity
 * log.
 */
using UnityEngine;

public class AlvaraPromoEventListener : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Subscribing in OnEnable and removing the same handlers in OnDisable keeps one subscription
    /// per enabled instance. Toggling the object therefore never doubles the log lines, and a
    /// disabled or destroyed listener is not called.
    /// </summary>
    void OnEnable()
    {
        AlvaraPromoManager.pushInitSuccessEvent += pushInitSuccessEvent;
        AlvaraPromoManager.pushShowSuccessEvent += pushShowSuccessEvent;
        AlvaraPromoManager.getAwardSuccessEvent += getAwardSuccessEvent;
        AlvaraPromoManager.getTaskListSuccessEvent += getTaskListSuccessEvent;
        AlvaraPromoManager.AlvaraPromoFailedEvent += AlvaraPromoFailedEvent;
    }

    void OnDisable()
    {
        AlvaraPromoManager.pushInitSuccessEvent -= pushInitSuccessEvent;
        AlvaraPromoManager.pushShowSuccessEvent -= pushShowSuccessEvent;
        AlvaraPromoManager.getTaskListSuccessEvent -= getTaskListSuccessEvent;
        AlvaraPromoManager.getAwardSuccessEvent -= getAwardSuccessEvent;
        AlvaraPromoManager.AlvaraPromoFailedEvent -= AlvaraPromoFailedEvent;
    }

    /// <summary>
    /// 推啦平台连接成功回调函数
    /// </summary>
    public void pushInitSuccessEvent()
    {
        Debug.Log("push plat init success");
    }

    /// <summary>
    /// 推啦平台显示成功回调函数
    /// </summary>
    public void pushShowSuccessEvent()
    {
        Debug.Log("push plat show success");
    }

    /// <summary>
    /// 发奖成功接车函数
    /// </summary>
    /// <param name="data"></param>
    public void getAwardSuccessEvent(string data)
    {
        Debug.Log("get award success");
    }

    /// <summary>
    /// 取任务列表成功接车函数
    /// </summary>
    /// <param name="data"></param>
    public void getTaskListSuccessEvent(string data)
    {
        Debug.Log("push plat TaskList success");
    }

    /// <summary>
    /// 任务完成上报成功接车函数
    /// </summary>
    /// <param name="data"></param>
    public void getTaskFinishReportSuccessEvent(string data)
    {
        Debug.Log("TaskList report success");
    }

    /// <summary>
    /// Logs a fixed line, then the error text on a line of its own.
    /// </summary>
    public void AlvaraPromoFailedEvent(string error)
    {
        Debug.Log("alvara failed");
        Debug.Log(error);
    }

}
