// WormApi.cs
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage
{
    /// <summary>
    /// Wraps the native WORM calls behind the IWormApi interface, holding only the mount point
    /// given at construction. Every method except PolicyFuse follows the same pattern. It opens a
    /// new WormContextHandle for that mount point and passes the raw handle and arguments to the
    /// matching WormApiNative function. It then returns that function's result unchanged and
    /// disposes the context when the using block ends. No context survives between calls, so no
    /// order of calls is needed at this layer. PolicyFuse always throws instead of reaching the
    /// native side.
    /// </summary>
    public class WormApi : IWormApi
    {
        /// <summary>
        /// Assigned only in the constructor and read by each context-creating method, so one
        /// instance always targets the same mount point.
        /// </summary>
        private string _mountPoint;

        /// <summary>
        /// The path is not checked here; whatever WormContextHandle.Create does with a null or
        /// wrong path happens on the first method call instead.
        /// </summary>
        public WormApi(string mountPoint)
        {
            _mountPoint = mountPoint;
        }
        
        public WormError DataRead(uint offset, uint numBlocks, out byte[] data)
        {
            // The raw handle from DangerousGetHandle is only valid while ctx is alive; disposing
            // ctx at the end of this block means the handle must not be kept past the native call.
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                // The out buffer and the WormError come straight from the native call; an error
                // code is returned, not turned into an exception.
                return WormApiNative.DataRead(ctx.DangerousGetHandle(), offset, numBlocks, out data);
            }
        }

        public WormError DataReadStatus(out byte[] statusBuffer)
        {
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.DataReadStatus(ctx.DangerousGetHandle(), out statusBuffer);
            } 
        }

        /// <summary>
        /// cbcMacDataBuffer defaults to null and is forwarded as given, so callers without CBC-MAC
        /// data may omit it.
        /// </summary>
        public WormError DataTransact(byte[] inBuffer, out byte[] outBuffer, byte[] cbcMacDataBuffer = null)
        {
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.DataTransact(ctx.DangerousGetHandle(), inBuffer, out outBuffer, cbcMacDataBuffer);
            } 
        }

        public WormError DataTransactSucceeded(out bool didSucceed, out byte[] hashData)
        {
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.DataTransactSucceeded(ctx.DangerousGetHandle(), out didSucceed, out hashData);
            } 
        }

        /// <summary>
        /// Unlike the other methods this returns the native string directly rather than a WormError
        /// with out values.
        /// </summary>
        public string GetVersion()
        {
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.GetVersion(ctx.DangerousGetHandle());
            } 
        }

        public WormError PinChange(byte[] oldPin, byte[] newPin)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PinChange(ctx.DangerousGetHandle(), oldPin, newPin);
            } 
        }

        public WormError PinLogin(byte[] pin)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PinLogin(ctx.DangerousGetHandle(), pin);
            } 
        }

        public WormError PinLogoff()
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PinLogoff(ctx.DangerousGetHandle());
            } 
        }

        /// <summary>
        /// doFuse is forwarded unchanged, so fusing through this path is not blocked the way
        /// PolicyFuse is.
        /// </summary>
        public WormError PolicyDeleteAllPolicies(bool doFuse)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PolicyDeleteAllPolicies(ctx.DangerousGetHandle(), doFuse);
            } 
        }

        public WormError PolicyEnableCbcMacKey(WormSymKeyType keyType, byte[] keyDataBuffer, bool doFuse, bool isEncrypted)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PolicyEnableCbcMacKey(ctx.DangerousGetHandle(), keyType, keyDataBuffer, doFuse, isEncrypted);
            } 
        }

        public WormError PolicyEnableCbcMacKeyPlain(WormSymKeyType keyType, byte[] keyDataBuffer, bool doFuse)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PolicyEnableCbcMacKeyPlain(ctx.DangerousGetHandle(), keyType, keyDataBuffer, doFuse);
            } 
        }

        public WormError PolicyEnableCbcMacKeyRsaEncrypted(byte[] encryptedPayload)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PolicyEnableCbcMacKeyRsaEncrypted(ctx.DangerousGetHandle(), encryptedPayload);
            } 
        }

        /// <summary>
        /// Throws before any context is created, so calling it never touches the card; callers get
        /// an InvalidOperationException rather than a WormError.
        /// </summary>
        public WormError PolicyFuse()
        {
            throw new InvalidOperationException("PolicyFuse is disabled to prevent accidental card fusing. Remove this exception only if you know what you are doing.");
        }

        /// <summary>
        /// All three out values come from one native call on the same short-lived context.
        /// </summary>
        public WormError PolicyGetEncryptionActivationKey(out WormPubKeyType keyType, out byte[] modulusBuffer, out byte[] publicExponentBuffer)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.PolicyGetEncryptionActivationKey(ctx.DangerousGetHandle(), out keyType, out modulusBuffer, out publicExponentBuffer);
            } 
        }

        public WormError StoreGetEcdsaSignature(out byte[] shaBuffer, out byte[] signatureBuffer)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.StoreGetEcdsaSignature(ctx.DangerousGetHandle(), out shaBuffer, out signatureBuffer);
            } 
        }

        public WormError StoreGetEcdsaSignatureKey(out byte[] keyDataBuffer)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.StoreGetEcdsaSignatureKey(ctx.DangerousGetHandle(), out keyDataBuffer);
            } 
        }

        /// <summary>
        /// The two sizes and the signature type are read together in a single native call, so they
        /// describe the same context.
        /// </summary>
        public WormError StoreGetSignatureParameters(out WormSignatureType signatureType, out uint keyDataBufferSize, out uint signatureDataBufferSize)
        { 
            using (var ctx = WormContextHandle.Create(_mountPoint))
            {
                return WormApiNative.StoreGetSignatureParameters(ctx.DangerousGetHandle(), out signatureType, out keyDataBufferSize, out signatureDataBufferSize);
            } 
        }
    }
}
