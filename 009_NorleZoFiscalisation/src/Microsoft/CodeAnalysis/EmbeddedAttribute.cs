#if NET20 || NET30 || NET35 || NET40
using System;

namespace Microsoft.CodeAnalysis
{
   internal sealed class EmbeddedAttribute : Attribute
   {
      public EmbeddedAttribute() { }
   }
}
#endif
