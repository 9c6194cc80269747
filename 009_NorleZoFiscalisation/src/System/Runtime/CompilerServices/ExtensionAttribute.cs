/*
 * Empty marker attribute usable on classes, methods and assemblies.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly)]
	public class ExtensionAttribute : Attribute
	{
	}
}
