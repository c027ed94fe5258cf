using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using devDept.Geometry;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Binder of the binary formatter for a scan record (ScanObject.cprn, ScanResult). It finds
    /// each type by its name and its assembly's name, without versions, as the formatter's own
    /// binding does, so records that older builds wrote still read. It then lets through only the
    /// record's own types: those of this assembly and of devDept.Geometry (points, vectors), and
    /// lists, nullables and arrays of them or of plain values. Any other type throws before an
    /// object of it is built.
    /// </summary>
    public sealed class ScanResultBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The versions of the type arguments' assemblies are dropped, as that of the type's own.
            string name = Regex.Replace(typeName, @", Version=[^\]]*", "") + ", " + assemblyName.Split(',')[0];
            Type type = Type.GetType(name, false);
            if (type == null || !IsRecordType(type))
                throw new SerializationException("Type not allowed in a scan record: " + typeName + ", " + assemblyName);
            return type;
        }

        private static bool IsRecordType(Type type)
        {
            if (type.IsArray)
                return IsRecordType(type.GetElementType());
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                return (definition == typeof(List<>) || definition == typeof(Nullable<>)) && type.GetGenericArguments().All(IsRecordType);
            }
            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(ScanResult).Assembly || type.Assembly == typeof(Point3D).Assembly;
        }
    }
}
