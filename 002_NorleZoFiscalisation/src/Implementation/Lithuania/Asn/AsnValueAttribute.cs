/*
 * Declares an attribute that tags a member with an ASN type and an ordering number, both set at
 * construction.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Asn
{
	public class AsnValueAttribute : Attribute
	{
		public AsnValueAttribute(AsnType asnType, int order)
		{
			AsnType = asnType;
			Order = order;
		}
		public AsnType AsnType { get; }
		public int Order { get; }
	}
}
