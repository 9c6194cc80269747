/*
 * Byte-backed codes that pick a stored line: first, last, last signed or first unsigned.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Dep;

public enum DeptStoreLineType : byte
{
    First = 1,
    Last = 2,
    LastSigned = 3,
    FirstUnsigned = 4
}
