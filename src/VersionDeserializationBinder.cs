using System;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Lets BinaryFormatter read saves written by another build: a type is looked up in the loaded
/// assembly of the same name, whatever version the save names.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(typeName))
            return null;

        // Null lets the formatter bind the type itself.
        return Type.GetType(typeName + ", " + assemblyName, FindAssembly, null, false);
    }

    private static Assembly FindAssembly(AssemblyName name)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.GetName().Name == name.Name)
                return assembly;
        }
        return null;
    }
}
