/*
 * A lazily created singleton that maps event names to UnityEvents, through which static methods
 * add, remove and invoke listeners by name.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class LANRIDOREventManager
{
    private readonly Dictionary<string, UnityEvent> eventDictionary;

    public static LANRIDOREventManager instance;

    private LANRIDOREventManager()
    {
        eventDictionary = new Dictionary<string, UnityEvent>();
    }

    public static LANRIDOREventManager Instance
    {
        get
        {
            return instance ?? (instance = new LANRIDOREventManager());
        }
    }

    public static void AddEventListener(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        // The first listener for a name creates its UnityEvent; later listeners join that same
        // event.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            Instance.eventDictionary.Add(eventName, thisEvent);
        }
    }


    public static void RemoveEventListener(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        // Removing from a name that has no registered event does nothing.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        // Triggering an unknown name does nothing; otherwise every listener on that name runs
        // synchronously.
        if (Instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}
