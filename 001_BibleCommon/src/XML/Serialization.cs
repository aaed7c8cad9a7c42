/*
 * Static helpers that write an object graph to a file and read it back, either as XML with
 * XmlSerializer or in binary form with BinaryFormatter. Writing creates or overwrites the target
 * file and reading opens it read-only, with each stream closed by a using block. Binary reading
 * installs a binder that allows types from the requested type's assembly, primitives, enums, a few
 * common value types and System.Collections types, and rejects all others with
 * SerializationException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace Bible.Common.XML
{
    public class Serialization
    {
        //Xml Serialization Code
        static public void XmlSerialize(object ob, string filePath)
        {
            // The serializer is built from the runtime type, so the file must be read back with
            // XmlDeserialize of that same type; ob must not be null.
            XmlSerializer Serializer = new XmlSerializer(ob.GetType());
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                Serializer.Serialize(fs, ob);
            }
        }


        static public T XmlDeserialize<T>(string filePath)
        {
            XmlSerializer reader = new XmlSerializer(typeof(T));
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return (T)(reader.Deserialize(fs));
            }
        }


        //Binary Serialization Code
        static public void BinarySerialize(object ob, string filePath)
        {
            BinaryFormatter Serializer = new BinaryFormatter();
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                Serializer.Serialize(fs, ob);
            }
        }


        static public T BinaryDeserialize<T>(string filePath)
        {
            BinaryFormatter reader = new BinaryFormatter();
            // The binder is keyed to T's assembly, so a file holding types from another non-system
            // assembly fails to load.
            reader.Binder = new RestrictedBinder(typeof(T));
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return (T)(reader.Deserialize(fs));
            }
        }


        /// <summary>
        /// Only lets the expected type's assembly, simple values and collections be deserialized
        /// </summary>
        private sealed class RestrictedBinder : SerializationBinder
        {
            readonly Assembly _allowedAssembly;


            public RestrictedBinder(Type rootType)
            {
                _allowedAssembly = rootType.Assembly;
            }


            public override Type BindToType(string assemblyName, string typeName)
            {
                // Each type name is resolved together with its assembly name; a name that cannot
                // be resolved is refused.
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type is not allowed: " + typeName);

                return type;
            }


            /// <summary>
            /// Arrays are judged by their element type and generics by every type argument, and
            /// delegates are always refused. For example, List&lt;Dictionary&lt;string, Foo&gt;&gt;
            /// passes only if Foo is in the allowed assembly, since List and Dictionary are in
            /// System.Collections.Generic and string is listed.
            /// </summary>
            private bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());

                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;

                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                        if (!IsAllowed(argument))
                            return false;

                    if (type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        return true;
                }

                if (type.Assembly == _allowedAssembly || type.IsPrimitive || type.IsEnum)
                    return true;

                if (type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) ||
                    type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Version))
                    return true;

                return type.Namespace != null && type.Namespace.StartsWith("System.Collections", StringComparison.Ordinal);
            }
        }
    }
}
