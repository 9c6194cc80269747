/*
 * Defines the string keys used for additional-data lookups, and two ISendDataPayload wrappers that
 * carry either a single string or a sequence of strings to be sent.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

public static class CommonAdditionalDataKeys
{
    public static string CurrentDocument = "currentDocument";
    public static string CurrentIekaDocument = "currentIekaDocument";
    public static string CurrentFilePath = "currentFilePath";
    public static string FiscalFilePathsById = "fiscalFilePathsById";
    public static string IekaRequestNr = "iekaRequestNr";
}

public class SendDataPayloadString : ISendDataPayload
{
    public string Payload { get; set; }

    public SendDataPayloadString(string payload)
    {
        Payload = payload;
    }
}

public class SendDataPayloadStringCollection :  ISendDataPayload
{
    /// <summary>
    /// The sequence is stored as it is passed, with no copy, so it is enumerated only when a
    /// consumer reads it.
    /// </summary>
    public IEnumerable<string> Payload { get; set; }

    public SendDataPayloadStringCollection(IEnumerable<string> payload)
    {
        Payload = payload;
    }
}
