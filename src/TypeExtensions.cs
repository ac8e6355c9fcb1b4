/*
 * Finds a type by name, first with Type.GetType and then, if allowed, by checking each loaded
 * assembly in turn. It stops at the first match and returns null when no assembly has the type.
 */
using System;
using System.Reflection;

public static class TypeExtensions
{
	#region Public Methods
	
	public static Type SearchType(string typeName, bool searchInLoadedAssemblies = true)
	{
		var type    = Type.GetType(typeName);
		if (type == null  &&  searchInLoadedAssemblies)
		{
			var assemblies  = AppDomain.CurrentDomain.GetAssemblies();
			for (var i = 0; type == null && i < assemblies.Length; i++)
			{
				if (assemblies[i] != null)
				{
					type = assemblies[i].GetType(typeName);
				}
			}
		}

		return type;
	}

	#endregion
}
