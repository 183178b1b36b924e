/*
 * Runs queued actions in LateUpdate, after the frame's Update calls. AddAction reaches the scene
 * instance through a static field that Awake sets and OnDestroy clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class LateUpdaterLastOrder : MonoBehaviour {

    private static LateUpdaterLastOrder instace;

    private Queue<Action> actionQueue = new Queue<Action>(32);

    private void Awake()
    {
        instace = this;
    }

    private void OnDestroy()
    {
        instace = null;
    }

    void LateUpdate () 
    {
        // Actions queued while the queue drains still run this frame, because Count is read again
        // on every pass.
        while (0 < actionQueue.Count)
        {
            Action action = actionQueue.Dequeue();
            action.Invoke();
        }
	}

    public static void AddAction(Action action)
    {
        instace.actionQueue.Enqueue(action);
    }
}
