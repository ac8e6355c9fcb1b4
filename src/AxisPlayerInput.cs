/*
 * Reads player controls through named axes, choosing on first use between a cInput type found by
 * reflection and Unity's Input.GetAxis. GetPlayerInput calls SelectInput every time, but
 * SelectInput does work only while getAxis is null, so the lookup and the subclass's SetAxis run
 * once per instance. The delegate fields are the shared state: SelectInput fills them, and the
 * subclasses' SetAxis and ReadAxis use them. When a showMenu delegate exists and returns true, all
 * outputs are forced to zero instead of being read.
 */
using System;
using System.Reflection;
using UnityEngine;

public abstract class AxisPlayerInput : AbstractPlayerInput
{
	#region Fields

	/// <summary>
	/// Null until SelectInput runs, and that null is the only marker that selection has not
	/// happened yet; afterwards it is never null because of the Input.GetAxis fallback.
	/// </summary>
	protected Func<string, float>   getAxis;
	protected Func<string, bool>    isAxisDefined;
	protected Func<string, bool>    isKeyDefined;
	protected Action<string, string, string>    setAxis;
	protected Action<string, string, string>    setKey;
	protected Func<bool>            showMenu;
	
	#endregion
	
	#region Methods

	protected abstract void ReadAxis(out float throttle, out float brake, out float steering, out float pitch, out float handbrake);
	protected abstract void SetAxis();

	#endregion

	#region Abstract Implementations

	public override void GetPlayerInput(out float throttle, out float brake, out float steering, out float pitch, out float handbrake)
	{
		SelectInput();

		// With no showMenu delegate, input is always read; with one, a true result zeroes all five
		// values for that call.
		if (showMenu == null  ||  !showMenu.Invoke())
		{
			ReadAxis(out throttle, out brake, out steering, out pitch, out handbrake);
		}
		else
		{
			throttle    = 0;
			brake       = 0;
			steering    = 0;
			pitch       = 0;
			handbrake   = 0;
		}
	}

	#endregion

	#region Protected Methods
	
	/// <summary>
	/// Input selection between old input (UnityEngine.Input) and advanced input, if possible (cInput)
	/// </summary>
    protected void SelectInput()
    {
        if (getAxis == null)
        {
            var type = TypeExtensions.SearchType("cInput");
            if (type != null)
            {
                // Each lookup asks for a public static method with these exact parameter types, so
                // a method with another signature counts as absent and its delegate stays null.
                MethodInfo getAxisInfo = type.GetMethod("GetAxis", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[] { typeof(string) }, null);
                if (getAxisInfo != null)
                {
                    this.getAxis = axis => (float)getAxisInfo.Invoke(null, new object[] { axis });
                }

                MethodInfo setAxisInfo = type.GetMethod("SetAxis", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[] { typeof(string), typeof(string), typeof(string) }, null);
                if (setAxisInfo != null)
                {
                    this.setAxis = (axis, negativeButton, positiveButton) => setAxisInfo.Invoke(null, new object[] { axis, negativeButton, positiveButton });
                }

                MethodInfo setKeyInfo = type.GetMethod("SetKey", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[] { typeof(string), typeof(string), typeof(string) }, null);
                if (setKeyInfo != null)
                {
                    this.setKey = (key, primary, secondary) => setKeyInfo.Invoke(null, new object[] { key, primary, secondary });
                }

                MethodInfo isAxisDefinedInfo = type.GetMethod("IsAxisDefined", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[] { typeof(string) }, null);
                if (isAxisDefinedInfo != null)
                {
                    this.isAxisDefined = (axis) => (bool)isAxisDefinedInfo.Invoke(null, new object[] { axis });
                }

                MethodInfo isKeyDefinedInfo = type.GetMethod("IsKeyDefined", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[] { typeof(string) }, null);
                if (isKeyDefinedInfo != null)
                {
                    this.isKeyDefined = (key) => (bool)isKeyDefinedInfo.Invoke(null, new object[] { key });
                }

                MethodInfo showMenuInfo = type.GetMethod("ShowMenu", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[] { }, null);
                if (showMenuInfo != null)
                {
                    this.showMenu = () => (bool)showMenuInfo.Invoke(null, new object[] { });
                }

                // SetAxis runs whenever the type was found, even if some of its methods were not,
                // so the subclasses check each delegate for null before using it.
                SetAxis();
            }

            // Falls back to Unity's input when no type was found or it had no matching GetAxis;
            // the axis names then have to exist in Unity's input settings.
            if (getAxis == null)
            {
                this.getAxis = Input.GetAxis;
            }
        }
    }

	#endregion
}
