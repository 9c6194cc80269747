/*
 * Base class for device commands. A subclass passes its command code to the constructor and may
 * append parameters in FormatCommandBytes. Reading CommandBytes clears the shared ByteStore and
 * assembles a fixed 512-byte frame: a two-byte big-endian length, then the command bytes and
 * parameters, then zero padding. GetResponseType wraps the reply, and subclasses override it to
 * expose typed fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    /// <summary>
    /// Base command
    /// </summary>
    public abstract class TseCmdBase
    {
        #region Protected  objects

        protected List<byte> ByteStore = new List<byte>();
        protected readonly int Command;

        #endregion

        #region Constructor

        public TseCmdBase(int command)
        {
            Command = command;
        }

        #endregion

        #region Public properties

        public byte[] CommandBytes => _FormatCommandBytes();

        public abstract TseCommandStatusResponse[] PossibleErrorCodes { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets specific response object for the given command.
        /// </summary>
        /// <param name="payload">Returned byte array from the TSE</param>
        /// <returns></returns>
        public virtual TseCommandResponse GetResponseType(byte[] payload)
        {
            return new TseCommandResponse(payload);
        }
        #endregion

        #region Protected methods

        protected virtual void FormatCommandBytes()
        {

        }
        #endregion

        #region Private methods

        private byte[] _FormatCommandBytes()
        {
            ByteStore.Clear();

            //command
            ByteStore.AddRange(BitConverter.GetBytes(Command).Reverse().Skip(2));

            //fill commandBytes with required commands if exits
            FormatCommandBytes();

            //response
            List<byte> retVal = new List<byte>();

            // The length counts command plus parameter bytes and is written big-endian the same
            // way: the two bytes A4 00 give the prefix 00 02.
            retVal.AddRange(BitConverter.GetBytes(Convert.ToInt16(ByteStore.Count)).Reverse());
            retVal.AddRange(ByteStore.ToArray());
            // Pads the frame to 512 bytes. If the prefix and body already exceed 512, the array
            // size is negative and this line throws.
            retVal.AddRange(new byte[512 - retVal.Count]);
            return retVal.ToArray();
        }

        #endregion
    }
}
