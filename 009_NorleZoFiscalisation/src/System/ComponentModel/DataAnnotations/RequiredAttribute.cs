/*
 * Marker attribute allowed only on properties; declares no members.
 */
using System;

namespace System.ComponentModel.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
    }

}
