/*
 * Per-member reflection record; IsField tells whether Info is a field or a property.
 */
using System;
using System.Reflection;

namespace Valvador.LitJson
{
    internal struct PropertyMetadata
    {
        public String Name;
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
		public PropertyInfo DynamicType;
    }
}
