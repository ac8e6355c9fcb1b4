/*
 * Serializable pair of a GameObject and a method name string; it only stores them and invokes
 * nothing itself.
 */
using System;
using UnityEngine;

[Serializable]
public class EventCallback
{
	#region Constructors

	public EventCallback() {}

	public EventCallback(GameObject gameObject, string methodName)
	{
		this.gameObject			= gameObject;
		this.methodName			= methodName;
	}

	#endregion

	#region Fields

	public GameObject gameObject;
	public string methodName;

	#endregion
}
