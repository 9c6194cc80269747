/*
 * Constants shared by the WORM code: a 512-byte data block size, a default key string, and the
 * communication file name, info file name and wildcard pattern for data files.
 */
namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm;

public static class WormConstants
{
	public const int DataBlockSize = 512;
	public const string DefaultKey = "SwissbitSwissbit";
	public static string WormCommFileName = "WORMCOMM.DAT";
	public static string WormInfoFileName = "WORMINFO.DAT";
	public static string WormDataFilePattern = "WORMSTO*.DAT";
}
