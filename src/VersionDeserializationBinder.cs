using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

// Resolves serialized types by name against the executing assembly,
// ignoring the assembly name stored in the stream.
public sealed class VersionDeserializationBinder : SerializationBinder
{
    public override Type BindToType( string assemblyName, string typeName )
    {
        // Returns null when either name is empty.
        if ( !String.IsNullOrEmpty( assemblyName ) && !String.IsNullOrEmpty( typeName ) )
        {
            Type typeToDeserialize = null;

            // The stream's assembly name is replaced, so types resolve even if the assembly's
            // version has changed.
            assemblyName = Assembly.GetExecutingAssembly().FullName;

            typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName, assemblyName ) );
            return typeToDeserialize;
        }

        return null;
    }
}
