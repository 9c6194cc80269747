/*
 * Wraps a raw byte payload in command 0x8200: the payload goes after the command bytes 82 00 and
 * is closed by the two bytes 90 00, and the result then passes through TseCmdBase's 512-byte
 * framing like any other command.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    /// <summary>
    /// nshield <see href="https://csrc.nist.gov/CSRC/media/Projects/Cryptographic-Module-Validation-Program/documents/security-policies/140sp2425.pdf">APDU Commands</see>
    /// </summary>
    public class TseCmdApdu : TseCmdBase
    {
        private byte[] _payload;
        public TseCmdApdu(byte[] payload)
            : base(Convert.ToInt32("8200", 16)) // 1000 0010 0000 0000
        {
            _payload = payload;
        }

        public override TseCommandStatusResponse[] PossibleErrorCodes => new TseCommandStatusResponse[1];


        protected override void FormatCommandBytes()
        {
            // A null payload throws ArgumentNullException here, when CommandBytes is read, not in
            // the constructor.
            ByteStore.AddRange(_payload);
            ByteStore.Add(0x90);
            ByteStore.Add(0x00);
        }
    }
}
