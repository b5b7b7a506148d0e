using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 코루틴 상태 머신 베이스. 상태 X 는 이름이 "X_STATE" 인 코루틴으로 실행된다.
/// SetNextState changes m_State at once (loops like "while (m_State == X)" end on it);
/// NextState starts the current state's coroutine and stops nothing. A state without a
/// coroutine is a plain marker.
/// </summary>
public class LsState<T> : MonoBehaviour
{
	protected T m_State;

	static Dictionary<string, bool> dicHasState = new Dictionary<string, bool>();

	public T GetState()
	{
		return m_State;
	}

	public void SetNextState(T inState)
	{
		m_State = inState;
	}

	public void NextState()
	{
		string stateName = m_State.ToString() + "_STATE";
		if (HasStateCoroutine(stateName))
		{
			StartCoroutine(stateName);
		}
	}

	/// <summary>
	/// SetNextState then NextState; the state's coroutine runs to its first yield before this returns.
	/// </summary>
	public void Goto(T inState)
	{
		SetNextState(inState);
		NextState();
	}

	public void OnApplicationPause(bool pauseStatus)
	{
	}

	/// <summary>
	/// Debug traces for the state machines (LsPrintf levels 0 and 1).
	/// </summary>
	protected static void printf0(string inText)
	{
		LsPrintf.printf0(inText);
	}

	protected static void printf1(string inText)
	{
		LsPrintf.printf1(inText);
	}

	bool HasStateCoroutine(string stateName)
	{
		System.Type type = GetType();
		string key = type.FullName + "." + stateName;
		bool found;
		if (dicHasState.TryGetValue(key, out found))
		{
			return found;
		}

		for (; type != null && !found; type = type.BaseType)
		{
			found = type.GetMethod(stateName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null) != null;
		}
		dicHasState[key] = found;
		return found;
	}
}
