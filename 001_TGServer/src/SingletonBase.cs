/*
 * Gives two lazily created singletons. The MonoBehaviour one stores itself in Awake; if it is read
 * before any exists, it loads a prefab from Resources named by the type's full name and
 * instantiates it. The plain-class one is built once under a lock.
 */
using UnityEngine;

public class MonoSingletonBase<T> : MonoBehaviour where T : class // 單例模式
{
    public MonoSingletonBase()
    { }
    // 儲存自體的物件
    private static T singleTonObject;

    // 喚醒
    virtual public void Awake()
    {    
        Debug.Log("singleTonObject " + this);
        singleTonObject = this as T;
    }

    public static T instance
    {
        get
        {
            if (singleTonObject == null)
            {
                // 生成GameObject再將腳本掛上GameObject
                GameObject go = Resources.Load(typeof(T).FullName) as GameObject;
                // A missing prefab at that Resources path leaves go null, and Instantiate throws.
                singleTonObject = GameObject.Instantiate(go).GetComponent<T>();
            }

            return singleTonObject;
        }
   
    }

    /// <summary>
    /// Clearing the slot lets the next read of instance build a fresh object.
    /// </summary>
    void OnDestroy(){ singleTonObject = null; }
}
 
public class XcSingleton<T> where T : class, new() // new() 代表建構方法為無參數的建構方法如public Clone() {}
{
    private static object m_syncobj = new object();
    private static volatile T m_instance = null;

    public static T Instance
    {
        get
        {
            if(m_instance == null)
            {
                lock(m_syncobj)  // 執行緒安全問題
                {
                    // The second null check stops two threads that both passed the outer check
                    // from creating two instances.
                    if(m_instance == null)
                        m_instance = System.Activator.CreateInstance<T>(); // 為T創建一個實作
                }
            }

            return m_instance; 
        }
    }
}
