/*
 * Wraps the native context pointer from WormApiNative.Init in a SafeHandle, so the runtime calls
 * WormApiNative.Exit when the handle is released; zero or -1 counts as invalid.
 */
using Microsoft.Win32.SafeHandles;
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;

public sealed class WormContextHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    private WormContextHandle(): base(true)
    {
    } 

    public static WormContextHandle Create(string mountPoint)
    {
        var result = WormApiNative.Init(out var ctxPtr, mountPoint);
        if (result != WormError.NoError)
        {
            // A failed init throws before any handle exists, so Exit is not called for it.
            throw new InvalidOperationException($"worm_init failed: {result}");
        }
        var handle = new WormContextHandle();
        handle.SetHandle(ctxPtr);
        return handle;
    }
    
    protected override bool ReleaseHandle()
    {
        var result = WormApiNative.Exit(this.handle);
        return result == WormError.NoError;
    }
}
