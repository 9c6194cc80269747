/*
 * IoT service client variant that exposes a callback taking two strings.
 */
using Microsoft.Azure.Devices.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Model.Helper
{
    class IotServiceClientPushConfiguration : IotServiceClientBase
    {
        internal Action<string, string> CallbackAction { get; set; }
    }

}
