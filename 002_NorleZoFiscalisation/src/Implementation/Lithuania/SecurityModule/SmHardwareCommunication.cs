/*
 * Sends framed requests to a security module over a serial port and reads back one complete
 * response for each request. Send holds a lock for the whole exchange, clears both port buffers,
 * writes the serialized request and then calls ReadResponse. ReadResponse gathers bytes until the
 * length announced in the response header has arrived. The port must be opened with Open before
 * Send, or Send throws. Requests and responses are hex-dumped to the console, and Dispose closes
 * and releases the port.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule
{
    internal class SmHardwareCommunication : IDisposable
    {
        private readonly SerialPort _port;
        /// <summary>
        /// Lets only one request/response exchange run at a time, so concurrent Send calls cannot
        /// interleave bytes on the shared port.
        /// </summary>
        private object _portCommumincationLock = new object();

        public SmHardwareCommunication(string portName)
        {
            // An empty name is rejected with the same exception type as null.
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentNullException(nameof(portName));
            }

            _port = new SerialPort(portName);
            _port.ErrorReceived += SerialPortErrorReceived;
        }

        public string PortName => _port.PortName;

        public void Open()
        {
            if (_port.IsOpen)
            {
                return;
            }
            _port.Open();
        }

        public void Close()
        {
            if (_port.IsOpen)
            {
                _port.Close();
            }
        }

        public SmResponse<TAnswerData> Send<TRequestParams, TAnswerData>(SmRequest<TRequestParams> request, ConditionalParsing conditionalParsing = null, uint responseTimeoutMs = 5000)
        where TRequestParams : IRequestParamsBase
        where TAnswerData : IAnswerData, new()
        {
            lock(_portCommumincationLock)
            {
                if (!_port.IsOpen)
                {
                    throw new Exception("Can't write to security module. Not connected!");
                }

                // Drops unread bytes left from earlier exchanges so they are not counted into this
                // response's length.
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();

                var dataBytes = request.ToBytes();

                Console.WriteLine("Hex Dump Request:");
                Console.WriteLine(ByteArrayToString(dataBytes));
                // The response timeout is also used as the write timeout.
                _port.WriteTimeout = (int)TimeSpan.FromMilliseconds(responseTimeoutMs).TotalMilliseconds;
                _port.Write(dataBytes, 0, dataBytes.Length);

                return ReadResponse<TAnswerData>(conditionalParsing, TimeSpan.FromMilliseconds(responseTimeoutMs));
            }
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits followed by the delimiter, so the result also
        /// ends with a delimiter; e.g. {0x0A, 0xFF} gives "0a ff ".
        /// </summary>
        public static string ByteArrayToString(byte[] ba, string delimiter = " ")
        {
            var hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}" + delimiter, b);
            return hex.ToString();
        }

        public void Dispose()
        {
            Close();
            _port?.Dispose();
        }

        #region Private Methods
        private SmResponse<TAnswerData> ReadResponse<TAnswerData>(ConditionalParsing conditionalParsing, TimeSpan timeout)
            where TAnswerData : IAnswerData, new()
        {
            //3 byte offset for messageLength
            const int messageLengthOffset = 3; //3 byte offset for messageLength
            const int headerFooterSize = messageLengthOffset + 2; //+2 later calculated byte at the end of RTU (footer)

            using (var masterStream = new MemoryStream())
            {
                var buffer = new byte[4096];
                ushort? responseLength = null;

                _port.ReadTimeout = (int)timeout.TotalMilliseconds;
                // Reading continues until the header length is known and at least that many bytes
                // are buffered. The length counts the whole frame, header included, because it is
                // compared against the total bytes received.
                while (responseLength == null || masterStream.Length < responseLength)
                {
                    try
                    {
                        if (!_port.IsOpen)
                        {
                            throw new Exception("Can't read from security module. Not connected!");
                        }

                        // Each Read waits up to ReadTimeout on its own, so the timeout bounds
                        // every chunk rather than the whole response.
                        var bytesRead = _port.Read(buffer, 0, buffer.Length);

                        if (bytesRead <= 0)
                        {
                            throw new IOException("Serial port returned 0 bytes while reading response.");
                        }

                        masterStream.Write(buffer, 0, bytesRead);
                    }
                    catch (TimeoutException)
                    {
                        throw new TimeoutException($"Maximum timeout: '{_port.ReadTimeout} ms' of waiting for response from security module has been exceeded");
                    }

                    // The length is parsed once, as soon as the five-byte header/footer minimum is
                    // buffered; e.g. bytes 0x20 0x00 at offsets 3 and 4 give 32, so reading
                    // continues until 32 bytes are held.
                    if (responseLength == null && masterStream.Length >= headerFooterSize)
                    {
                        // GetBuffer exposes the stream's internal array without copying; only
                        // bytes 3 and 4 are read, and both are already written.
                        var responseBuffer = masterStream.GetBuffer().AsSpan(messageLengthOffset);
                        responseLength = BinaryPrimitives.ReadUInt16LittleEndian(responseBuffer);
                    }
                }

                // A chunk can carry bytes past the announced length; any surplus makes the lengths
                // differ, and the response is rejected rather than truncated.
                if (masterStream.Length != responseLength)
                {
                    throw new Exception($"Received SM response length ({masterStream.Length}) does not match the expected length ({responseLength})");
                }

                byte[] responseBytes = masterStream.ToArray();
                Console.WriteLine("Hex Dump Response:");
                Console.WriteLine(ByteArrayToString(responseBytes));

                // SmResponse parses the frame and its answer data, and conditionalParsing can
                // steer that parsing.
                return SmResponse<TAnswerData>.Parse(responseBytes, conditionalParsing);
            }
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// Serial errors are only reported on the console; the exchange in progress is not
        /// interrupted.
        /// </summary>
        private static void SerialPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Console.WriteLine("Error !!!");
        }

        #endregion

    }
}
