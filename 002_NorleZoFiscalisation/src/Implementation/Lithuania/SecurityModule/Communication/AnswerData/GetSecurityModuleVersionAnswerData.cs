/*
 * Reads the security module's application mode, software and hardware version numbers, firmware
 * upload time and model text, but only when the reply's error code is OK; otherwise every property
 * keeps its default.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class GetSecurityModuleVersionAnswerData : SimpleAnswerData
    {
        public ApplicationModeCode ApplicationMode { get; private set; }
        public UInt32 SoftwareVersionNr { get; private set; }
        public UInt32 HardwareVersionNr { get; private set; }
        public DateTime FirmwareUploadTime { get; private set; }
        public string Model { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);

            // On a failed reply ApplicationMode stays 0, which is Standart, so Error must be
            // checked before trusting it.
            if (Error == LithuaniaSecurityModuleErrorCode.OK)
            {
                ApplicationMode = (ApplicationModeCode) ByteArrayHelper.ToUint(answerBytes, ref offset);
                SoftwareVersionNr = ByteArrayHelper.ToUint(answerBytes, ref offset);
                HardwareVersionNr = ByteArrayHelper.ToUint(answerBytes, ref offset);
                FirmwareUploadTime = ByteArrayHelper.ToDateTime(answerBytes, ref offset);

                // The model text is a ushort length followed by that many bytes.
                ushort len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
                this.Model = ByteArrayHelper.ToString(answerBytes, len, ref offset);
            }
        }
    }

    /// <summary>
    /// Values are cast straight from a uint in the reply; a number not listed here still casts
    /// without error and is kept as is.
    /// </summary>
    internal enum ApplicationModeCode
    {
        Standart = 0,
        Offline = 100,
        OfflineRemotelyDisabled = 101,
        OfflineTamperingDetected = 102,
        BlockedForever = 200,
        BlockedTemporarily = 201,
        BlockedFreezed = 202,
    }
}
