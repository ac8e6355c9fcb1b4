// A stand-in for the cInput input manager: only the members that the project and its host call.
// A key is a named action bound to a primary and a secondary Unity key name; an axis is bound to a
// negative and a positive key action, read through UnityEngine.Input.GetKey.
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	static readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>();
	static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();
	static bool menuShown;

	public static void SetKey(string action, string primary, string secondary)
	{
		keys[action] = new string[] { primary, secondary };
	}

	/// <summary>
	/// negativeAction may be null, for an axis that runs from 0 to 1.
	/// </summary>
	public static void SetAxis(string axis, string negativeAction, string positiveAction)
	{
		axes[axis] = new string[] { negativeAction, positiveAction };
	}

	public static bool IsKeyDefined(string action) { return keys.ContainsKey(action); }
	public static bool IsAxisDefined(string axis) { return axes.ContainsKey(axis); }

	/// <summary>
	/// The positive action pressed less the negative one pressed; 0 for an axis not defined.
	/// </summary>
	public static float GetAxis(string axis)
	{
		string[] actions;
		if (!axes.TryGetValue(axis, out actions))
		{
			return 0f;
		}
		return Pressed(actions[1]) - Pressed(actions[0]);
	}

	public static bool ShowMenu() { return menuShown; }
	public static void ShowMenu(bool show) { menuShown = show; }

	static float Pressed(string action)
	{
		string[] names;
		if (action == null || !keys.TryGetValue(action, out names))
		{
			return 0f;
		}
		foreach (string name in names)
		{
			if (name != null && Input.GetKey(name))
			{
				return 1f;
			}
		}
		return 0f;
	}
}
