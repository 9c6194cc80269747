/*
 * Attribute carrying one settable string Value; no usage restriction declared.
 */
using System;

namespace System.Runtime.Serialization
{
    public class EnumMemberAttribute : Attribute
    {
        public string Value { get; set; }
    }
}
