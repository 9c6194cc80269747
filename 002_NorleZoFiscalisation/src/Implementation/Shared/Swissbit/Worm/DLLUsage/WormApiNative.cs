/*
 * Gives managed code access to the native WORM library as static methods, each returning the
 * native status code cast to WormError. Every native entry point is declared three times, once per
 * bundled library build (64-bit Windows, 32-bit Windows, Linux). Each wrapper except PolicyFuse
 * picks one of the three at call time from the OS and process architecture, and throws when none
 * fits. Wrappers that receive data allocate fixed-capacity managed arrays, pin them, pass their
 * addresses with in/out length arguments, unpin them in finally, and trim them to the length the
 * library reports. Init yields a context handle that the other wrappers take as their first
 * argument, and Exit releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage
{
    public class WormApiNative
    {
        /// <summary>
        /// Relative path of the 64-bit Windows build. The runtime loads a DllImport library only on
        /// the first call into one of its functions, so on any given host the builds for the other
        /// platforms are never opened.
        /// </summary>
        private const string Windows64Lib = @"ExternalLibraries\SwissBit\Worm\Windows\WindowsRel64\WormAPI.dll";
        /// <summary>
        /// 32-bit Windows build, chosen when the process itself runs as X86 or Arm.
        /// </summary>
        private const string Windows32Lib = @"ExternalLibraries\SwissBit\Worm\Windows\WindowsRel32\WormAPI.dll";
        /// <summary>
        /// Linux build, written with forward slashes. IsLinux does not look at the architecture, so
        /// every Linux process is sent to this one library.
        /// </summary>
        private const string LinuxLib = "ExternalLibraries/SwissBit/Worm/Linux/Linux64/libWormAPI.so";

        #region P/Invoke Declarations

        /// <summary>
        /// Each native function is declared three times below, identical except for the library
        /// constant and the name suffix; EntryPoint binds all three to the same exported symbol.
        /// worm_init writes the new context handle through its out parameter, and CharSet.Ansi
        /// sends mountPoint as a narrow, null-terminated string.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "worm_init")]
        private static extern int worm_init_win64(
            out IntPtr context,
            string mountPoint);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "worm_init")]
        private static extern int worm_init_win32(
            out IntPtr context,
            string mountPoint);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "worm_init")]
        private static extern int worm_init_linux(
            out IntPtr context,
            string mountPoint);

        /// <summary>
        /// Releases a context. The Exit wrapper does not make this call when the handle is
        /// IntPtr.Zero.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_exit")]
        private static extern int worm_exit_win64(IntPtr context);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_exit")]
        private static extern int worm_exit_win32(IntPtr context);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_exit")]
        private static extern int worm_exit_linux(IntPtr context);

        /// <summary>
        /// Returns a pointer to a native string. The GetVersion wrapper copies it into a managed
        /// string and does not free it.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "worm_getVersion")]
        private static extern IntPtr worm_getVersion_win64();

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "worm_getVersion")]
        private static extern IntPtr worm_getVersion_win32();

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "worm_getVersion")]
        private static extern IntPtr worm_getVersion_linux();

        /// <summary>
        /// The PIN array is marshalled as a pointer to its bytes. The native side gets no array
        /// length, so pinSize carries it separately.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINLogin")]
        private static extern int worm_PINLogin_win64(
            IntPtr context,
            byte[] pin,
            uint pinSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINLogin")]
        private static extern int worm_PINLogin_win32(
            IntPtr context,
            byte[] pin,
            uint pinSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINLogin")]
        private static extern int worm_PINLogin_linux(
            IntPtr context,
            byte[] pin,
            uint pinSize);

        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINLogoff")]
        private static extern int worm_PINLogoff_win64(IntPtr context);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINLogoff")]
        private static extern int worm_PINLogoff_win32(IntPtr context);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINLogoff")]
        private static extern int worm_PINLogoff_linux(IntPtr context);

        /// <summary>
        /// The old and new PIN travel as two independent pointer-and-length pairs.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINChange")]
        private static extern int worm_PINChange_win64(
            IntPtr context,
            byte[] oldPin,
            uint oldPinSize,
            byte[] newPin,
            uint newPinSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINChange")]
        private static extern int worm_PINChange_win32(
            IntPtr context,
            byte[] oldPin,
            uint oldPinSize,
            byte[] newPin,
            uint newPinSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PINChange")]
        private static extern int worm_PINChange_linux(
            IntPtr context,
            byte[] oldPin,
            uint oldPinSize,
            byte[] newPin,
            uint newPinSize);

        /// <summary>
        /// inBuffer and cbcMacDataBuffer go in as byte arrays with explicit sizes. outBuffer is a
        /// raw address of memory the wrapper has pinned, and outBufferSize carries that capacity in
        /// and the produced length back out.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataTransact")]
        private static extern int worm_DataTransact_win64(
            IntPtr context,
            byte[] inBuffer,
            uint inBufferSize,
            IntPtr outBuffer,
            ref uint outBufferSize,
            byte[] cbcMacDataBuffer,
            uint cbcMacDataBufferSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataTransact")]
        private static extern int worm_DataTransact_win32(
            IntPtr context,
            byte[] inBuffer,
            uint inBufferSize,
            IntPtr outBuffer,
            ref uint outBufferSize,
            byte[] cbcMacDataBuffer,
            uint cbcMacDataBufferSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataTransact")]
        private static extern int worm_DataTransact_linux(
            IntPtr context,
            byte[] inBuffer,
            uint inBufferSize,
            IntPtr outBuffer,
            ref uint outBufferSize,
            byte[] cbcMacDataBuffer,
            uint cbcMacDataBufferSize);

        /// <summary>
        /// didSucceed uses default bool marshalling, a four-byte value on the native side. hashData
        /// follows the same pinned-address plus ref-size pattern as outBuffer above.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataTransactSucceeded")]
        private static extern int worm_DataTransactSucceeded_win64(
            IntPtr context,
            out bool didSucceed,
            IntPtr hashData,
            ref uint hashDataSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataTransactSucceeded")]
        private static extern int worm_DataTransactSucceeded_win32(
            IntPtr context,
            out bool didSucceed,
            IntPtr hashData,
            ref uint hashDataSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataTransactSucceeded")]
        private static extern int worm_DataTransactSucceeded_linux(
            IntPtr context,
            out bool didSucceed,
            IntPtr hashData,
            ref uint hashDataSize);

        /// <summary>
        /// There is no size argument: the callee gets only an offset and a block count, so the
        /// wrapper must size the buffer from numBlocks.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataRead")]
        private static extern int worm_DataRead_win64(
            IntPtr context,
            IntPtr data,
            uint offset,
            uint numBlocks);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataRead")]
        private static extern int worm_DataRead_win32(
            IntPtr context,
            IntPtr data,
            uint offset,
            uint numBlocks);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataRead")]
        private static extern int worm_DataRead_linux(
            IntPtr context,
            IntPtr data,
            uint offset,
            uint numBlocks);

        /// <summary>
        /// Status output uses the same pinned-address and in/out-size pattern as DataTransact.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataReadStatus")]
        private static extern int worm_DataReadStatus_win64(
            IntPtr context,
            IntPtr statusBuffer,
            ref uint statusBufferSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataReadStatus")]
        private static extern int worm_DataReadStatus_win32(
            IntPtr context,
            IntPtr statusBuffer,
            ref uint statusBufferSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_DataReadStatus")]
        private static extern int worm_DataReadStatus_linux(
            IntPtr context,
            IntPtr statusBuffer,
            ref uint statusBufferSize);

        /// <summary>
        /// Returns two buffers in one call, each with its own in/out size.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetECDSASignature")]
        private static extern int worm_StoreGetECDSASignature_win64(
            IntPtr context,
            IntPtr shaBuffer,
            ref uint shaBufferSize,
            IntPtr signatureBuffer,
            ref uint signatureBufferSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetECDSASignature")]
        private static extern int worm_StoreGetECDSASignature_win32(
            IntPtr context,
            IntPtr shaBuffer,
            ref uint shaBufferSize,
            IntPtr signatureBuffer,
            ref uint signatureBufferSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetECDSASignature")]
        private static extern int worm_StoreGetECDSASignature_linux(
            IntPtr context,
            IntPtr shaBuffer,
            ref uint shaBufferSize,
            IntPtr signatureBuffer,
            ref uint signatureBufferSize);

        /// <summary>
        /// Key output goes through one pinned address with an in/out size.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetECDSASignatureKey")]
        private static extern int worm_StoreGetECDSASignatureKey_win64(
            IntPtr context,
            IntPtr keyDataBuffer,
            ref uint keyDataBufferSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetECDSASignatureKey")]
        private static extern int worm_StoreGetECDSASignatureKey_win32(
            IntPtr context,
            IntPtr keyDataBuffer,
            ref uint keyDataBufferSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetECDSASignatureKey")]
        private static extern int worm_StoreGetECDSASignatureKey_linux(
            IntPtr context,
            IntPtr keyDataBuffer,
            ref uint keyDataBufferSize);

        /// <summary>
        /// Three scalars are written straight through out parameters, so the wrapper has nothing to
        /// pin.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetSignatureParameters")]
        private static extern int worm_StoreGetSignatureParameters_win64(
            IntPtr context,
            out int signatureType,
            out uint keyDataBufferSize,
            out uint signatureDataBufferSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetSignatureParameters")]
        private static extern int worm_StoreGetSignatureParameters_win32(
            IntPtr context,
            out int signatureType,
            out uint keyDataBufferSize,
            out uint signatureDataBufferSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_StoreGetSignatureParameters")]
        private static extern int worm_StoreGetSignatureParameters_linux(
            IntPtr context,
            out int signatureType,
            out uint keyDataBufferSize,
            out uint signatureDataBufferSize);

        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyFuse")]
        private static extern int worm_PolicyFuse_win64(IntPtr context);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyFuse")]
        private static extern int worm_PolicyFuse_win32(IntPtr context);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyFuse")]
        private static extern int worm_PolicyFuse_linux(IntPtr context);

        /// <summary>
        /// doFuse crosses as a default-marshalled bool.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyDeleteAllPolicies")]
        private static extern int worm_PolicyDeleteAllPolicies_win64(
            IntPtr context,
            bool doFuse);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyDeleteAllPolicies")]
        private static extern int worm_PolicyDeleteAllPolicies_win32(
            IntPtr context,
            bool doFuse);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyDeleteAllPolicies")]
        private static extern int worm_PolicyDeleteAllPolicies_linux(
            IntPtr context,
            bool doFuse);

        /// <summary>
        /// keyType is the int value of WormSymKeyType; both trailing flags are default-marshalled
        /// bools.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKey")]
        private static extern int worm_PolicyEnableCBCMacKey_win64(
            IntPtr context,
            int keyType,
            byte[] keyDataBuffer,
            uint keyDataBufferSize,
            bool doFuse,
            bool isEncrypted);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKey")]
        private static extern int worm_PolicyEnableCBCMacKey_win32(
            IntPtr context,
            int keyType,
            byte[] keyDataBuffer,
            uint keyDataBufferSize,
            bool doFuse,
            bool isEncrypted);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKey")]
        private static extern int worm_PolicyEnableCBCMacKey_linux(
            IntPtr context,
            int keyType,
            byte[] keyDataBuffer,
            uint keyDataBufferSize,
            bool doFuse,
            bool isEncrypted);

        /// <summary>
        /// Same parameters as the previous import without the isEncrypted flag.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKeyPlain")]
        private static extern int worm_PolicyEnableCBCMacKeyPlain_win64(
            IntPtr context,
            int keyType,
            byte[] keyDataBuffer,
            uint keyDataBufferSize,
            bool doFuse);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKeyPlain")]
        private static extern int worm_PolicyEnableCBCMacKeyPlain_win32(
            IntPtr context,
            int keyType,
            byte[] keyDataBuffer,
            uint keyDataBufferSize,
            bool doFuse);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKeyPlain")]
        private static extern int worm_PolicyEnableCBCMacKeyPlain_linux(
            IntPtr context,
            int keyType,
            byte[] keyDataBuffer,
            uint keyDataBufferSize,
            bool doFuse);

        /// <summary>
        /// Takes a single opaque payload and its byte count.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKeyRSAEncrypted")]
        private static extern int worm_PolicyEnableCBCMacKeyRSAEncrypted_win64(
            IntPtr context,
            byte[] encryptedPayload,
            uint encryptedPayloadSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKeyRSAEncrypted")]
        private static extern int worm_PolicyEnableCBCMacKeyRSAEncrypted_win32(
            IntPtr context,
            byte[] encryptedPayload,
            uint encryptedPayloadSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyEnableCBCMacKeyRSAEncrypted")]
        private static extern int worm_PolicyEnableCBCMacKeyRSAEncrypted_linux(
            IntPtr context,
            byte[] encryptedPayload,
            uint encryptedPayloadSize);

        /// <summary>
        /// keyType comes back as a raw int, which the wrapper casts to WormPubKeyType. The modulus
        /// and the exponent each use a pinned address with an in/out size.
        /// </summary>
        [DllImport(Windows64Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyGetEncryptionActivationKey")]
        private static extern int worm_PolicyGetEncryptionActivationKey_win64(
            IntPtr context,
            out int keyType,
            IntPtr modulusBuffer,
            ref uint modulusBufferSize,
            IntPtr publicExponentBuffer,
            ref uint publicExponentBufferSize);

        [DllImport(Windows32Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyGetEncryptionActivationKey")]
        private static extern int worm_PolicyGetEncryptionActivationKey_win32(
            IntPtr context,
            out int keyType,
            IntPtr modulusBuffer,
            ref uint modulusBufferSize,
            IntPtr publicExponentBuffer,
            ref uint publicExponentBufferSize);

        [DllImport(LinuxLib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "worm_PolicyGetEncryptionActivationKey")]
        private static extern int worm_PolicyGetEncryptionActivationKey_linux(
            IntPtr context,
            out int keyType,
            IntPtr modulusBuffer,
            ref uint modulusBufferSize,
            IntPtr publicExponentBuffer,
            ref uint publicExponentBufferSize);

        #endregion

        /// <summary>
        /// OS check at run time. Together with IsLinux and the two architecture checks below, it
        /// decides which library every wrapper calls.
        /// </summary>
        private static bool IsWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        private static bool IsLinux()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }

        /// <summary>
        /// True for a Windows process running as X64 or Arm64. A Windows process with an
        /// architecture outside the four checked here fails both Windows tests, then fails IsLinux,
        /// so the wrapper throws.
        /// </summary>
        private static bool IsWindows64Bit()
        {
            return IsWindows() && (RuntimeInformation.ProcessArchitecture == Architecture.X64 ||
                                   RuntimeInformation.ProcessArchitecture == Architecture.Arm64);
        }

        /// <summary>
        /// Looks at the process architecture, not the machine's: a 32-bit process on 64-bit Windows
        /// returns true and loads the 32-bit library.
        /// </summary>
        private static bool IsWindows32Bit()
        {
            return IsWindows() && (RuntimeInformation.ProcessArchitecture == Architecture.X86 ||
                                   RuntimeInformation.ProcessArchitecture == Architecture.Arm);
        }

        /// <summary>
        /// Sends inBuffer, plus an optional CBC-MAC buffer, to the library and returns up to 512
        /// response bytes. inBuffer must be non-null because its Length is read. A null
        /// cbcMacDataBuffer is passed as a null pointer with size 0. outBuffer is assigned even
        /// when the native call reports an error, so callers must check the WormError before using
        /// its contents.
        /// </summary>
        public static WormError DataTransact(IntPtr context, byte[] inBuffer, out byte[] outBuffer, byte[] cbcMacDataBuffer = null)
        {
            // Fixed 512-byte capacity. outBufferSize tells the library how much room the pinned
            // array offers.
            outBuffer = new byte[512];
            uint outBufferSize = 512;

            int result;

            // Pinning keeps the GC from moving the array while native code writes through the raw
            // address passed as outBuffer.
            var outBufferHandle = GCHandle.Alloc(outBuffer, GCHandleType.Pinned);

            try
            {
                // 32-bit Windows is tested before 64-bit and Linux comes last. A Windows host
                // always takes one of the Windows branches, so Linux is reached only on
                // non-Windows systems. The choice goes by process architecture: X86 and Arm map to
                // the 32-bit library, X64 and Arm64 to the 64-bit one.
                if (IsWindows32Bit())
                {
                    // The three branches pass identical arguments and differ only in the library
                    // they reach, so any change to one call must be repeated in the other two.
                    result = worm_DataTransact_win32(
                        context,
                        inBuffer,
                        (uint)inBuffer.Length,
                        outBufferHandle.AddrOfPinnedObject(),
                        ref outBufferSize,
                        cbcMacDataBuffer,
                        (uint)(cbcMacDataBuffer?.Length ?? 0));
                }
                else if (IsWindows64Bit())
                {
                    result = worm_DataTransact_win64(
                        context,
                        inBuffer,
                        (uint)inBuffer.Length,
                        outBufferHandle.AddrOfPinnedObject(),
                        ref outBufferSize,
                        cbcMacDataBuffer,
                        (uint)(cbcMacDataBuffer?.Length ?? 0));
                }
                else if (IsLinux())
                {
                    result = worm_DataTransact_linux(
                        context,
                        inBuffer,
                        (uint)inBuffer.Length,
                        outBufferHandle.AddrOfPinnedObject(),
                        ref outBufferSize,
                        cbcMacDataBuffer,
                        (uint)(cbcMacDataBuffer?.Length ?? 0));
                }
                else
                {
                    // Reached on an OS other than Windows or Linux, and on Windows with an
                    // unlisted architecture. The exception still passes through finally, so the
                    // pin is released.
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                // Freed in finally so the array is unpinned even when the native call or the
                // platform check throws.
                outBufferHandle.Free();
            }

            // The library writes back the number of bytes it produced. For example, a 40-byte
            // reply leaves outBufferSize at 40, and Array.Resize copies the first 40 bytes into a
            // new array. A reply that fills exactly 512 bytes needs no copy.
            if (outBufferSize != 512)
            {
                Array.Resize(ref outBuffer, (int)outBufferSize);
            }

            // The raw int is cast without validation, so a code with no named WormError member
            // still comes back as that number.
            return (WormError)result;
        }

        /// <summary>
        /// Queries the transaction outcome for the context. didSucceed comes straight from the
        /// native out parameter. hashData goes through the same sequence as DataTransact: allocate
        /// 32 bytes, pin, call, unpin, trim.
        /// </summary>
        public static WormError DataTransactSucceeded(IntPtr context, out bool didSucceed, out byte[] hashData)
        {
            // 32 bytes is the capacity offered. A reported size of 20, for example, trims the
            // array to its first 20 bytes.
            hashData = new byte[32];
            uint hashDataSize = 32;

            int result;

            var hashDataHandle = GCHandle.Alloc(hashData, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_DataTransactSucceeded_win32(
                        context,
                        out didSucceed,
                        hashDataHandle.AddrOfPinnedObject(),
                        ref hashDataSize);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_DataTransactSucceeded_win64(
                        context,
                        out didSucceed,
                        hashDataHandle.AddrOfPinnedObject(),
                        ref hashDataSize);
                }
                else if (IsLinux())
                {
                    result = worm_DataTransactSucceeded_linux(
                        context,
                        out didSucceed,
                        hashDataHandle.AddrOfPinnedObject(),
                        ref hashDataSize);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                // didSucceed is assigned by whichever native branch ran. The throwing branch
                // leaves the method, so the compiler accepts the out parameter as set.
                hashDataHandle.Free();
            }

            if (hashDataSize != 32)
            {
                Array.Resize(ref hashData, (int)hashDataSize);
            }

            return (WormError)result;
        }

        /// <summary>
        /// Reads numBlocks blocks starting at offset into a new array of 512 bytes per block. For
        /// example, numBlocks 3 gives a 1536-byte array, and numBlocks 0 gives an empty one.
        /// Nothing is written back about size, so the array is returned untrimmed at full length
        /// whatever result says.
        /// </summary>
        public static WormError DataRead(IntPtr context, uint offset, uint numBlocks, out byte[] data)
        {
            // The buffer size comes only from numBlocks, which is the same count handed to the
            // library, at 512 bytes per block.
            data = new byte[(int)numBlocks * 512];

            int result;

            // Pinned for the same reason as in DataTransact: the library receives only a raw
            // address.
            var dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_DataRead_win32(
                        context,
                        dataHandle.AddrOfPinnedObject(),
                        offset,
                        numBlocks);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_DataRead_win64(
                        context,
                        dataHandle.AddrOfPinnedObject(),
                        offset,
                        numBlocks);
                }
                else if (IsLinux())
                {
                    result = worm_DataRead_linux(
                        context,
                        dataHandle.AddrOfPinnedObject(),
                        offset,
                        numBlocks);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                dataHandle.Free();
            }

            return (WormError)result;
        }

        /// <summary>
        /// Fetches a status record into a 512-byte buffer and trims it to the reported length, in
        /// the same way as DataTransact.
        /// </summary>
        public static WormError DataReadStatus(IntPtr context, out byte[] statusBuffer)
        {
            statusBuffer = new byte[512];
            uint statusBufferSize = 512;

            int result;

            var statusBufferHandle = GCHandle.Alloc(statusBuffer, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_DataReadStatus_win32(
                        context,
                        statusBufferHandle.AddrOfPinnedObject(),
                        ref statusBufferSize);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_DataReadStatus_win64(
                        context,
                        statusBufferHandle.AddrOfPinnedObject(),
                        ref statusBufferSize);
                }
                else if (IsLinux())
                {
                    result = worm_DataReadStatus_linux(
                        context,
                        statusBufferHandle.AddrOfPinnedObject(),
                        ref statusBufferSize);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                statusBufferHandle.Free();
            }

            // For example, a reported 64 shrinks the array to 64 bytes, while a reported 512 keeps
            // all of it.
            if (statusBufferSize != 512)
            {
                Array.Resize(ref statusBuffer, (int)statusBufferSize);
            }

            return (WormError)result;
        }

        /// <summary>
        /// Retrieves a hash (32-byte capacity) and a signature (128-byte capacity) in one native
        /// call. Both arrays stay pinned for the call, and each is trimmed independently, so a
        /// 32-byte hash with a 64-byte signature returns arrays of 32 and 64 bytes.
        /// </summary>
        public static WormError StoreGetEcdsaSignature(
            IntPtr context,
            out byte[] shaBuffer,
            out byte[] signatureBuffer)
        {
            shaBuffer = new byte[32];
            uint shaBufferSize = 32;

            signatureBuffer = new byte[128];
            uint signatureBufferSize = 128;

            int result;

            // Both pins are taken before the try, and the single finally releases both.
            var shaBufferHandle = GCHandle.Alloc(shaBuffer, GCHandleType.Pinned);
            var signatureBufferHandle = GCHandle.Alloc(signatureBuffer, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_StoreGetECDSASignature_win32(
                        context,
                        shaBufferHandle.AddrOfPinnedObject(),
                        ref shaBufferSize,
                        signatureBufferHandle.AddrOfPinnedObject(),
                        ref signatureBufferSize);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_StoreGetECDSASignature_win64(
                        context,
                        shaBufferHandle.AddrOfPinnedObject(),
                        ref shaBufferSize,
                        signatureBufferHandle.AddrOfPinnedObject(),
                        ref signatureBufferSize);
                }
                else if (IsLinux())
                {
                    result = worm_StoreGetECDSASignature_linux(
                        context,
                        shaBufferHandle.AddrOfPinnedObject(),
                        ref shaBufferSize,
                        signatureBufferHandle.AddrOfPinnedObject(),
                        ref signatureBufferSize);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                shaBufferHandle.Free();
                signatureBufferHandle.Free();
            }

            // Each reported size is compared only with its own starting capacity, so the arrays
            // can end up at different lengths.
            if (shaBufferSize != 32)
            {
                Array.Resize(ref shaBuffer, (int)shaBufferSize);
            }

            if (signatureBufferSize != 128)
            {
                Array.Resize(ref signatureBuffer, (int)signatureBufferSize);
            }

            return (WormError)result;
        }

        /// <summary>
        /// Reads key data into a 128-byte buffer and trims it to the reported length. For example,
        /// a reported 100 returns a 100-byte array.
        /// </summary>
        public static WormError StoreGetEcdsaSignatureKey(IntPtr context, out byte[] keyDataBuffer)
        {
            keyDataBuffer = new byte[128];
            uint keyDataSize = 128;

            int result;

            // Pinned so the library can write through the raw address; released in finally.
            var keyDataBufferHandle = GCHandle.Alloc(keyDataBuffer, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_StoreGetECDSASignatureKey_win32(
                        context,
                        keyDataBufferHandle.AddrOfPinnedObject(),
                        ref keyDataSize);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_StoreGetECDSASignatureKey_win64(
                        context,
                        keyDataBufferHandle.AddrOfPinnedObject(),
                        ref keyDataSize);
                }
                else if (IsLinux())
                {
                    result = worm_StoreGetECDSASignatureKey_linux(
                        context,
                        keyDataBufferHandle.AddrOfPinnedObject(),
                        ref keyDataSize);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                keyDataBufferHandle.Free();
            }

            if (keyDataSize != 128)
            {
                Array.Resize(ref keyDataBuffer, (int)keyDataSize);
            }

            return (WormError)result;
        }

        /// <summary>
        /// Returns the signature type and two sizes straight from the native out parameters,
        /// without allocating any buffers.
        /// </summary>
        public static WormError StoreGetSignatureParameters(
            IntPtr context,
            out WormSignatureType signatureType,
            out uint keyDataBufferSize,
            out uint signatureDataBufferSize)
        {
            // The type is received as a raw int and converted after the call, because the import
            // declares it as int rather than as the enum.
            int sigType;
            int result;

            // There is no try/finally here because nothing is pinned.
            if (IsWindows32Bit())
            {
                result = worm_StoreGetSignatureParameters_win32(context, out sigType, out keyDataBufferSize, out signatureDataBufferSize);
            }
            else if (IsWindows64Bit())
            {
                result = worm_StoreGetSignatureParameters_win64(context, out sigType, out keyDataBufferSize, out signatureDataBufferSize);
            }
            else if (IsLinux())
            {
                result = worm_StoreGetSignatureParameters_linux(context, out sigType, out keyDataBufferSize, out signatureDataBufferSize);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            // Cast without a range check: an unknown native value becomes an unnamed
            // WormSignatureType value rather than an error.
            signatureType = (WormSignatureType)sigType;
            return (WormError)result;
        }

        /// <summary>
        /// Every call throws InvalidOperationException before any platform check or native call, so
        /// callers get an exception instead of a WormError.
        /// </summary>
        public static WormError PolicyFuse(IntPtr context)
        {
            throw new InvalidOperationException("PolicyFuse is disabled to prevent accidental card fusing. " +
                                                "Remove this exception only if you know what you are doing.");
        }

        /// <summary>
        /// Forwards the context and doFuse to the selected library. With no buffers involved, there
        /// is nothing to pin.
        /// </summary>
        public static WormError PolicyDeleteAllPolicies(IntPtr context, bool doFuse)
        {
            int result;

            if (IsWindows32Bit())
            {
                result = worm_PolicyDeleteAllPolicies_win32(context, doFuse);
            }
            else if (IsWindows64Bit())
            {
                result = worm_PolicyDeleteAllPolicies_win64(context, doFuse);
            }
            else if (IsLinux())
            {
                result = worm_PolicyDeleteAllPolicies_linux(context, doFuse);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        /// <summary>
        /// Passes the key bytes, their length and the two flags, with the key type converted to its
        /// int value. keyDataBuffer must be non-null, because its Length is read before the call.
        /// </summary>
        public static WormError PolicyEnableCbcMacKey(
            IntPtr context,
            WormSymKeyType keyType,
            byte[] keyDataBuffer,
            bool doFuse,
            bool isEncrypted)
        {
            int result;

            if (IsWindows32Bit())
            {
                result = worm_PolicyEnableCBCMacKey_win32(
                    context,
                    (int)keyType,
                    keyDataBuffer,
                    (uint)keyDataBuffer.Length,
                    doFuse,
                    isEncrypted);
            }
            else if (IsWindows64Bit())
            {
                result = worm_PolicyEnableCBCMacKey_win64(
                    context,
                    (int)keyType,
                    keyDataBuffer,
                    (uint)keyDataBuffer.Length,
                    doFuse,
                    isEncrypted);
            }
            else if (IsLinux())
            {
                result = worm_PolicyEnableCBCMacKey_linux(
                    context,
                    (int)keyType,
                    keyDataBuffer,
                    (uint)keyDataBuffer.Length,
                    doFuse,
                    isEncrypted);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        /// <summary>
        /// Same shape as PolicyEnableCbcMacKey without isEncrypted. The runtime marshals the array
        /// for the duration of the call, so this wrapper does no explicit pinning.
        /// </summary>
        public static WormError PolicyEnableCbcMacKeyPlain(
            IntPtr context,
            WormSymKeyType keyType,
            byte[] keyDataBuffer,
            bool doFuse)
        {
            int result;

            if (IsWindows32Bit())
            {
                result = worm_PolicyEnableCBCMacKeyPlain_win32(
                    context,
                    (int)keyType,
                    keyDataBuffer,
                    (uint)keyDataBuffer.Length,
                    doFuse);
            }
            else if (IsWindows64Bit())
            {
                result = worm_PolicyEnableCBCMacKeyPlain_win64(
                    context,
                    (int)keyType,
                    keyDataBuffer,
                    (uint)keyDataBuffer.Length,
                    doFuse);
            }
            else if (IsLinux())
            {
                result = worm_PolicyEnableCBCMacKeyPlain_linux(
                    context,
                    (int)keyType,
                    keyDataBuffer,
                    (uint)keyDataBuffer.Length,
                    doFuse);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        /// <summary>
        /// Sends a single opaque payload with its byte count. encryptedPayload must be non-null,
        /// because its Length is taken.
        /// </summary>
        public static WormError PolicyEnableCbcMacKeyRsaEncrypted(
            IntPtr context,
            byte[] encryptedPayload)
        {
            int result;

            if (IsWindows32Bit())
            {
                result = worm_PolicyEnableCBCMacKeyRSAEncrypted_win32(
                    context,
                    encryptedPayload,
                    (uint)encryptedPayload.Length);
            }
            else if (IsWindows64Bit())
            {
                result = worm_PolicyEnableCBCMacKeyRSAEncrypted_win64(
                    context,
                    encryptedPayload,
                    (uint)encryptedPayload.Length);
            }
            else if (IsLinux())
            {
                result = worm_PolicyEnableCBCMacKeyRSAEncrypted_linux(
                    context,
                    encryptedPayload,
                    (uint)encryptedPayload.Length);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        /// <summary>
        /// Returns a key type plus a modulus (64-byte capacity) and a public exponent (8-byte
        /// capacity), each trimmed to its reported size. For example, a reported exponent size of 3
        /// returns a 3-byte array.
        /// </summary>
        public static WormError PolicyGetEncryptionActivationKey(
            IntPtr context,
            out WormPubKeyType keyType,
            out byte[] modulusBuffer,
            out byte[] publicExponentBuffer)
        {
            modulusBuffer = new byte[64];
            uint modulusBufferSize = 64;

            publicExponentBuffer = new byte[8];
            uint publicExponentBufferSize = 8;

            int keyTypeInt;
            int result;

            // Two pins, released together in the finally below.
            var modulusBufferHandle = GCHandle.Alloc(modulusBuffer, GCHandleType.Pinned);
            var publicExponentBufferHandle = GCHandle.Alloc(publicExponentBuffer, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_PolicyGetEncryptionActivationKey_win32(
                        context,
                        out keyTypeInt,
                        modulusBufferHandle.AddrOfPinnedObject(),
                        ref modulusBufferSize,
                        publicExponentBufferHandle.AddrOfPinnedObject(),
                        ref publicExponentBufferSize);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_PolicyGetEncryptionActivationKey_win64(
                        context,
                        out keyTypeInt,
                        modulusBufferHandle.AddrOfPinnedObject(),
                        ref modulusBufferSize,
                        publicExponentBufferHandle.AddrOfPinnedObject(),
                        ref publicExponentBufferSize);
                }
                else if (IsLinux())
                {
                    result = worm_PolicyGetEncryptionActivationKey_linux(
                        context,
                        out keyTypeInt,
                        modulusBufferHandle.AddrOfPinnedObject(),
                        ref modulusBufferSize,
                        publicExponentBufferHandle.AddrOfPinnedObject(),
                        ref publicExponentBufferSize);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                modulusBufferHandle.Free();
                publicExponentBufferHandle.Free();
            }

            if (modulusBufferSize != 64)
            {
                Array.Resize(ref modulusBuffer, (int)modulusBufferSize);
            }

            if (publicExponentBufferSize != 8)
            {
                Array.Resize(ref publicExponentBuffer, (int)publicExponentBufferSize);
            }

            // keyType is converted only after the native call, from the int the library wrote.
            keyType = (WormPubKeyType)keyTypeInt;

            return (WormError)result;
        }

        // =====================================================================
        // Initialization, Session, and PIN Management
        // =====================================================================

        public static WormError Init(out IntPtr context, string mountPoint)
        {
            // The handle written here is passed as the first argument to the later wrappers until
            // Exit releases it. mountPoint is forwarded unchanged, and context is filled by the
            // library whatever the result, so callers must check for NoError before relying on it.
            int result;

            if (IsWindows32Bit())
            {
                result = worm_init_win32(out context, mountPoint);
            }
            else if (IsWindows64Bit())
            {
                result = worm_init_win64(out context, mountPoint);
            }
            else if (IsLinux())
            {
                result = worm_init_linux(out context, mountPoint);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        public static WormError Exit(IntPtr context)
        {
            // A zero handle, such as a context variable that Init never filled, returns NoError
            // without calling the library.
            if (context == IntPtr.Zero)
            {
                return WormError.NoError;
            }

            int result;

            if (IsWindows32Bit())
            {
                result = worm_exit_win32(context);
            }
            else if (IsWindows64Bit())
            {
                result = worm_exit_win64(context);
            }
            else if (IsLinux())
            {
                result = worm_exit_linux(context);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        public static string GetVersion(IntPtr context)
        {
            IntPtr versionPtr;

            if (IsWindows32Bit())
            {
                versionPtr = worm_getVersion_win32();
            }
            else if (IsWindows64Bit())
            {
                versionPtr = worm_getVersion_win64();
            }
            else if (IsLinux())
            {
                versionPtr = worm_getVersion_linux();
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            // PtrToStringAnsi copies the native characters up to the terminating null into a new
            // managed string, and returns null for a null pointer.
            return Marshal.PtrToStringAnsi(versionPtr);
        }

        public static WormError PinLogin(IntPtr context, byte[] pin)
        {
            // A null PIN is rejected before any native call, because both the pin and its length
            // are read from the array.
            if (pin == null)
            {
                throw new ArgumentNullException(nameof(pin));
            }

            int result;
            // The array stays pinned across the native call and is unpinned in finally, including
            // when the platform check throws.
            var pinHandle = GCHandle.Alloc(pin, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    // pinSize is the array's byte count; a 6-byte array, for example, goes in with
                    // pinSize 6.
                    result = worm_PINLogin_win32(context, pin, (uint)pin.Length);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_PINLogin_win64(context, pin, (uint)pin.Length);
                }
                else if (IsLinux())
                {
                    result = worm_PINLogin_linux(context, pin, (uint)pin.Length);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                pinHandle.Free();
            }

            return (WormError)result;
        }

        /// <summary>
        /// Ends the PIN session on the context. It is a plain pass-through with no arguments beyond
        /// the handle.
        /// </summary>
        public static WormError PinLogoff(IntPtr context)
        {
            int result;

            if (IsWindows32Bit())
            {
                result = worm_PINLogoff_win32(context);
            }
            else if (IsWindows64Bit())
            {
                result = worm_PINLogoff_win64(context);
            }
            else if (IsLinux())
            {
                result = worm_PINLogoff_linux(context);
            }
            else
            {
                throw new Exception("Unsupported OS platform");
            }

            return (WormError)result;
        }

        public static WormError PinChange(IntPtr context, byte[] oldPin, byte[] newPin)
        {
            // Both PINs are checked before any pinning, old before new, so when both are null the
            // exception names oldPin.
            if (oldPin == null)
            {
                throw new ArgumentNullException(nameof(oldPin));
            }
            if (newPin == null)
            {
                throw new ArgumentNullException(nameof(newPin));
            }

            int result;
            // Both pins are taken before the try, and the single finally releases both.
            var oldPinHandle = GCHandle.Alloc(oldPin, GCHandleType.Pinned);
            var newPinHandle = GCHandle.Alloc(newPin, GCHandleType.Pinned);

            try
            {
                if (IsWindows32Bit())
                {
                    result = worm_PINChange_win32(
                        context,
                        oldPin,
                        (uint)oldPin.Length,
                        newPin,
                        (uint)newPin.Length);
                }
                else if (IsWindows64Bit())
                {
                    result = worm_PINChange_win64(
                        context,
                        oldPin,
                        (uint)oldPin.Length,
                        newPin,
                        (uint)newPin.Length);
                }
                else if (IsLinux())
                {
                    result = worm_PINChange_linux(
                        context,
                        oldPin,
                        (uint)oldPin.Length,
                        newPin,
                        (uint)newPin.Length);
                }
                else
                {
                    throw new Exception("Unsupported OS platform");
                }
            }
            finally
            {
                oldPinHandle.Free();
                newPinHandle.Free();
            }

            return (WormError)result;
        }
    }
}
