/*
 * IoT service client variant that exposes a callback taking a string and an integer.
 */
using Microsoft.Azure.Devices.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Model.Helper
{
    class IotServiceClientImageUpdated : IotServiceClientBase
    {
        internal Action<string, int> CallbackAction { get; set; }
    }

}
