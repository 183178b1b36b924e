/*
 * Provides one persistent sound manager, created from the "SoundManager" prefab in Resources on
 * first use, or ahead of time with InitAsync. Background music, one-shot effects and one looping
 * effect each use their own AudioSource, and clips are chosen by index into AudioDatas. One-shot
 * effects pass through a short hold: once an ID plays, it is blocked for about 0.1 seconds. The
 * hold is tracked by enumerators that Update steps by hand every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean;

public class SoundManager : MonoBehaviour
{

    static SoundManager instance = null;
    public static SoundManager Instance
    {
        get
        {
            if (null == instance)
            {
                _init();
            }
            return instance;
        }
    }

    /// <summary>
    /// Lets callers test for the instance without the getter's side effect of creating one.
    /// </summary>
    static public bool isNull
    {
        get { return instance == null; }
    }

    static void _init()
    {
        instance = (Instantiate(Resources.Load("SoundManager", typeof(GameObject))) as GameObject).GetComponent<SoundManager>();
        instance.gameObject.name = instance.GetType().Name;
    }

    public AudioSource AudioSourceInst;
    public AudioSource FXSourceInst;
    public AudioSource FXLoopSourceInst;
    public bool EnableBGM { set { AudioSourceInst.mute = !value; } }
    /// <summary>
    /// The setter mutes both effect sources, but the getter reads only the one-shot source.
    /// </summary>
    public bool EnableSFX
    {
        get { return !FXSourceInst.mute; }
        set
        {
            FXSourceInst.mute = !value;
            FXLoopSourceInst.mute = !value;
        }
    }
    public AudioClip[] AudioDatas;

    void Awake()
	{
        // Kept across scene loads so the lazily created instance stays the only one.
        DontDestroyOnLoad(gameObject);
        FXLoopSourceInst.loop = true;
        FXLoopSourceInst.clip = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
        updateHoldingAudioDuplicates();
	}

    /// <summary>
    /// 초기화
    /// </summary>
    public void Init()
    {
        
    }

    /// <summary>
    /// Loads the prefab without blocking, for use from a coroutine during startup; does nothing if
    /// an instance already exists.
    /// </summary>
    static public System.Collections.IEnumerator InitAsync()
    {
        if (null == instance)
        {
            var request = Resources.LoadAsync("SoundManager", typeof(GameObject));
            yield return request;
            instance = MonoBehaviour.Instantiate(request.asset as GameObject).GetComponent<SoundManager>();
            instance.gameObject.name = instance.GetType().Name;
            yield return 0;
        }
    }


    /// <summary>
    /// The clip is always swapped, but Play is called only when the music source is idle.
    /// </summary>
    public void PlayBGM(int aID)
    {
        AudioSourceInst.clip = AudioDatas[aID];
        // BGM은 재생 안할때만 플레이 
        if (AudioSourceInst.isPlaying == false)
            AudioSourceInst.Play();
    }
    public void StopBGM()
    {
        AudioSourceInst.Stop();
    }

    public void SetBGMVolume(float volume)
    {
        AudioSourceInst.volume = volume;
     }

    /// <summary>
    /// The duplicate check runs before the clip lookup, so an ID is held even when its index is out
    /// of range. The exception from that lookup is caught and logged rather than thrown.
    /// </summary>
    public void PlaySFX(int aID, float volume = 1.0f)
    {
        try
        {
            if (checkAudioDuplicate(aID) == false)
                return;

            AudioClip clip = AudioDatas[aID];
            if (clip)
            {
                FXSourceInst.PlayOneShot(clip, volume);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Only one looping effect plays at a time: any current loop is stopped before the new clip
    /// starts.
    /// </summary>
    public void PlaySFXLoop(int aID, float volume = 1.0f)
    {
        try
        {
            StopSFXLoop();
            FXLoopSourceInst.clip = AudioDatas[aID];
            FXLoopSourceInst.volume = volume;
            FXLoopSourceInst.Play();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    public void StopSFXLoop()
    {
        FXLoopSourceInst.Stop();
    }

    HashSet<int> holdingAudioID = new HashSet<int>();
    List<System.Collections.IEnumerator> holdingAudioDuplicates = new List<System.Collections.IEnumerator>();
    const float kHoldingPeriod = 0.1f;

    bool checkAudioDuplicate(int aID)
    {
        if (holdingAudioID.Contains(aID))
            return false;

        holdingAudioID.Add(aID);
        var crt = crtHoldingAudioDuplicate(aID);
        holdingAudioDuplicates.Add(crt);
        return true;
    }

    IEnumerator crtHoldingAudioDuplicate(int aID)
    {
        // Starting at minus one frame makes the first step add up to zero, so the count begins at
        // the first Update that steps it. At a steady 0.02 s per frame the ID is released after
        // about six steps. Unscaled time keeps the hold running while timeScale is zero.
        float time = -Time.unscaledDeltaTime;
        while (kHoldingPeriod > (time += Time.unscaledDeltaTime))
        {
            yield return 0;
        }
        holdingAudioID.Remove(aID);
    }

    List<System.Collections.IEnumerator> lazyRemoveUpdateHoldingAudioDuplicates = new List<System.Collections.IEnumerator>();
    /// <summary>
    /// Steps every hold once per frame and removes the finished ones afterwards, because removing
    /// inside the indexed loop would shift later items and skip them.
    /// </summary>
    void updateHoldingAudioDuplicates()
    {

        lazyRemoveUpdateHoldingAudioDuplicates.Clear();
        int cnt = holdingAudioDuplicates.Count;
        for (int i = 0; i < cnt; ++i)
        {
            if (holdingAudioDuplicates[i] == null || holdingAudioDuplicates[i].MoveNext() == false)
            {
                lazyRemoveUpdateHoldingAudioDuplicates.Add(holdingAudioDuplicates[i]);
            }
        }

        cnt = lazyRemoveUpdateHoldingAudioDuplicates.Count;
        for (int i = 0; i < cnt; ++i)
        {
            holdingAudioDuplicates.Remove(lazyRemoveUpdateHoldingAudioDuplicates[i]);
        }
    }

    /// <summary>
    /// Spawns a pooled "audio" object at the position and hands it the clip. This path does not go
    /// through the duplicate hold or through FXSourceInst.
    /// </summary>
    internal void PlaySFX3D(Vector3 position, int aID)
    {
        var spawned = PrefabPreloader.preload_pooler["audio"].FastSpawn(position, Quaternion.identity);
        var audioPoolObject = spawned.GetComponent<AudioPoolObject>();
        audioPoolObject.Spawn(position, AudioDatas[aID]);
    }
}
