/*
 * A reflection-based message bus in which components register under an event name that is also the
 * name of the method to call. Broadcast looks that method up on each registered listener and
 * invokes it with the given arguments, and BroadcastToTarget limits delivery to listeners on one
 * GameObject. BroadcastDelayed queues a message that the static Update releases once enough time
 * has passed, so something must call Update every frame with the frame's delta time. Before each
 * delivery, entries whose components have been destroyed are pruned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


public sealed class LsEventListener {

    /// <summary>
    /// Maps an event name to its registered entries, and one name can hold several listeners.
    /// </summary>
    private Multimap<string, ListenerMethodStruct> m_ListenerDatabase = new Multimap<string, ListenerMethodStruct>();

	/// <summary>
	/// Created eagerly, and the private constructor keeps it the only instance.
	/// </summary>
	private static readonly LsEventListener instance = new LsEventListener();

	private LsEventListener()
	{
		// singleton
	}

    public static LsEventListener Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Stores the method name rather than a MethodInfo, so the method is resolved again by
    /// reflection at each delivery.
    /// </summary>
    private struct ListenerMethodStruct
    {
        public string listenerMethodName;
        public MonoBehaviour listener;
        public GameObject listenerGameObject;

        public ListenerMethodStruct(string listenerMethodName, MonoBehaviour listener, GameObject targetGameObject)
        {
            this.listenerMethodName = listenerMethodName;
            this.listener = listener;
            this.listenerGameObject = targetGameObject;
        }
    }

    private class Message
    {
        public GameObject targetObject = null;
        public string methodName = null;
        public object[] arrayParam = null;
        public float timeDelay = 0.0f;
        public float timeAccum = 0.0f;

        /// <summary>
        /// Arguments are copied into a new array, so later changes to the caller's array do not
        /// alter the queued message. With no extra arguments, params supplies an empty array and
        /// the copy is empty.
        /// </summary>
        public Message(string inMethod, float inDelay, GameObject inTarget, object[] inParam)
        {
            timeAccum = 0.0f;
            targetObject = inTarget;
            timeDelay = inDelay;
            methodName = inMethod;
            arrayParam = new object[inParam.Length];
            for (int i = 0; i < arrayParam.Length; ++i)
                arrayParam[i] = inParam[i];
        }
    }

    static List<Message> listMessage = new List<Message>();
    static List<Message> listMessageDelete = new List<Message>();

    /// <summary>
    /// The event name doubles as the method name, and the listener's own GameObject becomes its
    /// target for BroadcastToTarget.
    /// </summary>
    public static void AddListener(string eventNameAndMethodName, MonoBehaviour listener)
    {
        AddListener(eventNameAndMethodName, eventNameAndMethodName, listener, listener.gameObject);
    }

    private static void AddListener(string eventNameAndMethodName, string listenerMethodName, MonoBehaviour listener, GameObject listenerGameObject)
    {
        // Registration is dropped silently for an empty name, a null listener or method name, or
        // an entry that ContainsValue already finds under the name.
        if (string.IsNullOrEmpty(eventNameAndMethodName) || 
            listener == null || listenerMethodName == null || (instance.m_ListenerDatabase.ContainsValue(eventNameAndMethodName, new ListenerMethodStruct(listenerMethodName, listener, listenerGameObject))))
            return;

        var type = listener.GetType();
        // Finds public or private instance methods on the runtime type. The fallback reaches
        // private methods of the direct base type only, so a private method further up is not
        // found and nothing is registered. Overloads sharing the name make GetMethod throw
        // AmbiguousMatchException.
        var methodInfo = type.GetMethod(listenerMethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        if (methodInfo == null)
        {
            methodInfo = type.BaseType.GetMethod(listenerMethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }
        if (methodInfo == null)
        {
            return;
        }
        instance.m_ListenerDatabase.Add(eventNameAndMethodName, new ListenerMethodStruct(listenerMethodName, listener, listenerGameObject));
    }

    /// <summary>
    /// For this listener, removes at most one entry under each event name, and it checks every
    /// name.
    /// </summary>
    public static void RemoveListener(MonoBehaviour listener)
    {
        foreach (var key in instance.m_ListenerDatabase.Keys)
        {
			foreach(var member in instance.m_ListenerDatabase[key])
			{
				if (listener == member.listener)
				{
					instance.m_ListenerDatabase.Remove(key, member);
					break;
				}
			}
        }
    }

    /// <summary>
    /// A null target makes the queued message go to every listener when it comes due.
    /// </summary>
    public static void BroadcastDelayed(string eventNameAndMethodName, float inDelay, GameObject inTarget, params object[] args)
    {
        listMessage.Add(new Message(eventNameAndMethodName, inDelay, inTarget, args));
    }

    /// <summary>
    /// Due messages are gathered first and delivered second, so handlers that queue new messages
    /// only append to listMessage. Those start at zero and wait for a later Update. The test is
    /// strict: with a 0.5 delay and 0.2-second frames the sums run 0.2, 0.4, 0.6, and the message
    /// fires on the third call.
    /// </summary>
    public static void Update(float deltaTime)
    {
        listMessageDelete.Clear();

        for(int i=0 ; i<listMessage.Count ; ++i)
        {
            Message msg = listMessage[i];
            msg.timeAccum += deltaTime;
            if(msg.timeAccum > msg.timeDelay)
            {
                listMessageDelete.Add(msg);
            }
        }

        foreach (Message msg in listMessageDelete)
        {
            // Unity's null check treats a destroyed target as false, so such a message falls back
            // to a broadcast to every listener.
            if (msg.targetObject)
                BroadcastToTarget(msg.methodName, msg.targetObject, msg.arrayParam);
            else
                Broadcast(msg.methodName, msg.arrayParam);

            listMessage.Remove(msg);
        }
    }

    public static void Broadcast(string eventNameAndMethodName, params object[] args)
    {
        // CheckListenerObject fills the shared activeList. It is copied because a handler that
        // broadcasts again would clear and refill that list mid-loop.
        CheckListenerObject(eventNameAndMethodName);
        
        List<ListenerMethodStruct> activeListCopy = new List<ListenerMethodStruct>(activeList);
		for (int i=0 ; i<activeListCopy.Count ; ++i)
		{
			ListenerMethodStruct member = activeListCopy[i];
			
			var type = member.listener.GetType();
			var methodInfo = type.GetMethod(member.listenerMethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (methodInfo == null)
				methodInfo = type.BaseType.GetMethod(member.listenerMethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

			if (methodInfo == null)
				continue;

			try {
				// Parameter mismatches are logged and skipped. An exception thrown inside the
				// handler arrives wrapped in TargetInvocationException, which is not caught here
				// and reaches the caller.
				methodInfo.Invoke(member.listener, args);
			} catch (TargetException) {
				Debug.LogWarning("Target Method: " + methodInfo.Name + " is wrong.");
			} catch (ArgumentException) {
				Debug.LogWarning("Target Method: " + methodInfo.Name + " has wrong parameter matches.");
			} catch (TargetParameterCountException) {
				Debug.LogWarning("Target Method: " + methodInfo.Name + " has different number of parameters.");
			}
		}
    }

    public static void BroadcastToTarget(string eventNameAndMethodName, GameObject targetGameObject, params object[] args)
    {
        CheckListenerObject(eventNameAndMethodName);

        List<ListenerMethodStruct> activeListCopy = new List<ListenerMethodStruct>(activeList);
        for(int i=0 ; i<activeListCopy.Count ; ++i)
        {
			ListenerMethodStruct member = activeListCopy[i];

			// Entries with no GameObject accept any target, and the others receive the call only
			// when their GameObject is the target.
			if (member.listenerGameObject != null && targetGameObject != member.listenerGameObject)
				continue;

			var type = member.listener.GetType();
			var methodInfo = type.GetMethod(member.listenerMethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (methodInfo == null)
			{
				methodInfo = type.BaseType.GetMethod(member.listenerMethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			}
			if (methodInfo == null)
				return;

			try {
				methodInfo.Invoke(member.listener, args);
			} catch (TargetException) {
				Debug.LogWarning("Target Method: " + methodInfo.Name + " is wrong.");
			} catch (ArgumentException) {
				Debug.LogWarning("Target Method: " + methodInfo.Name + " has wrong parameter matches.");
			} catch (TargetParameterCountException) {
				Debug.LogWarning("Target Method: " + methodInfo.Name + " has different number of parameters.");
			}
		}
    }

	/// <summary>
	/// Shared scratch lists, rebuilt on every CheckListenerObject call.
	/// </summary>
	static List<ListenerMethodStruct> activeList = new List<ListenerMethodStruct>();
	static List<ListenerMethodStruct> deactiveList = new List<ListenerMethodStruct>();
	/// <summary>
	/// Splits the event's entries using Unity's null check. Destroyed components go to
	/// deactiveList, and RemoveListener then drops them under every event name, so dead listeners
	/// are not invoked.
	/// </summary>
	static void CheckListenerObject(string eventName)
	{
		activeList.Clear();
		deactiveList.Clear();

		foreach(var member in instance.m_ListenerDatabase[eventName])
		{
			if (member.listener)
				activeList.Add(member);
			else
				deactiveList.Add(member);
		}

		foreach (var member in deactiveList)
		{
			RemoveListener(member.listener);
		}
	}
}
