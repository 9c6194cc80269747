/*
 * Reads text fields from a 512-byte tar-style header block: the name from bytes 0 to 99, the size
 * from 124 to 135 and the time from 136 to 147. All three are returned as ASCII text, with no
 * numeric conversion.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit
{
    public class TseTarDataHead : ByteArrayConverterBase
    {
        #region Constructors

        public TseTarDataHead(byte[] headData)
            : base(headData)
        {
            if (headData.Length != 512)
                throw new ArgumentException("Tse head data must be of 512 bytes.");
        }

        #endregion

        #region Public properties

        public string Filename { get => base.DecodeAscii(0, 100); }

        public string Filesize { get => base.DecodeAscii(124, 12); }

        public string FileTime { get => base.DecodeAscii(136, 12); }

        #endregion
    }
}
