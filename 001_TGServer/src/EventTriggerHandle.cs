/*
 * Lets callers attach callbacks to the EventTrigger on this object, reusing an existing
 * EventTrigger or adding one in Awake. AddListner must therefore run after Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class EventTriggerHandle : MonoBehaviour {

	private UnityAction<BaseEventData> evtListner; 

    private EventTrigger evtTrigger;

    void Awake()
    {
        evtTrigger =  transform.gameObject.GetComponent<EventTrigger>();
        if (evtTrigger == null) evtTrigger = transform.gameObject.AddComponent<EventTrigger>();
    }

	/// <summary>
	/// Event trigger에 callback을 추가함.
	/// </summary>
	/// <param name="newListner">event를 받았을 때 처리하는 콜백 callback</param>
	/// <param name="evtTriggerType">추가하기 원하는 event를 지정</param>
	public void AddListner(Action<BaseEventData> newListner, EventTriggerType evtTriggerType)
	{
		// Each call adds a separate entry, even for an event type that already has one. Adding the
		// same callback twice makes it fire twice.
		EventTrigger.TriggerEvent trgEvt = new EventTrigger.TriggerEvent();
		trgEvt.AddListener((evtData) => { newListner(evtData);});

		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = evtTriggerType;
		entry.callback = trgEvt;
		evtTrigger.triggers.Add(entry);
	}
		


	public void RemoveListner(EventTriggerType evtTriggerType)
	{
        
	}
    public void RemoveAllListner()
    {
        // This clears every entry on the EventTrigger, including entries added by other code or in
        // the inspector.
        evtTrigger.triggers.Clear();
    }
}
