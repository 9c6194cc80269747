/*
 * Reads and writes a device file through an external helper executable chosen by processor
 * architecture. Each call starts the helper with a verb (read or write) and the file path, waits
 * for it to exit, and maps its exit code to an exception. Data crosses the process boundary as
 * base64 text: on standard output for reads and as a command-line argument for writes.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit
{
    public static class TseFileAccess
    {
        #region Constants

        private const string TSEARM_32_EXE = "tslexe_arm_32bit";
        private const string TSEARM_64_EXE = "tslexe_arm_64bit";
        private const string TSEX86_64_EXE = "tslexe";
        private const string TSEX86_32_EXE = @"tslexe_x86_32bit";
        private const int TSE_SIZE = 512;

        #endregion

        #region Public methods

        public static string GetPlatformTseExe()
        {
            string os_tsebinary;

            // The choice follows OSArchitecture, so a 32-bit process on a 64-bit system still gets
            // the 64-bit helper name. Any other architecture throws NotSupportedException.
            switch (RuntimeInformation.OSArchitecture)
            {
                case Architecture.Arm: os_tsebinary = TSEARM_32_EXE; break;
                case Architecture.Arm64: os_tsebinary = TSEARM_64_EXE; break;
                case Architecture.X64: os_tsebinary = TSEX86_64_EXE; break;
                case Architecture.X86: os_tsebinary = TSEX86_32_EXE; break;
                default: throw new NotSupportedException("OS architecture not supported.");
            }

            return os_tsebinary;
        }

        public static byte[] ReadBytesFromFile(string tseFile)
        {
            StringBuilder sb = new StringBuilder();
            Process proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = GetPlatformTseExe(),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = false
                }
            };
            proc.StartInfo.ArgumentList.Add("read");
            proc.StartInfo.ArgumentList.Add(tseFile);
            proc.Start();
            proc.WaitForExit();
            // Output lines are joined with no separators, so base64 text split across lines is
            // reassembled into one string.
            while (!proc.StandardOutput.EndOfStream)
            {
                sb.Append(proc.StandardOutput.ReadLine());
            }
            int exitCode = proc.ExitCode;

            // Exit codes 1 to 6 each map to their own message, 0 means success, and any other code
            // throws; WriteAllBytes uses the same table.
            switch (exitCode)
            {
                case 1:
                    throw new Exception("invalid command line params");
                case 2:
                    throw new Exception($"tse file ({tseFile}) does not exist");
                case 3:
                    throw new Exception("invalid command. Use (read, write)");
                case 4:
                    throw new Exception("error while reading tse file");
                case 5:
                    throw new Exception("invalid input base64 string or len is not 512 byte");
                case 6:
                    throw new Exception("error writing to tse");
                case 0:
                    string tseBase64 = sb.ToString();
                    // Decoding throws FormatException if the output is not valid base64; the
                    // length of the result is not checked here.
                    return Convert.FromBase64String(tseBase64);
                default:
                    throw new Exception("Invalid exit code");
            }
        }

        public static void WriteAllBytes(string tseFile, byte[] bytesToWrite)
        {
            // Exactly 512 bytes are required. As base64 that is 171 four-character groups, or 684
            // characters on the command line.
            if (bytesToWrite.Length != TSE_SIZE)
            {
                throw new Exception("Bytes to write invalid");
            }
            string content64 = Convert.ToBase64String(bytesToWrite);
            Process proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = GetPlatformTseExe(),
                    UseShellExecute = false,
                    CreateNoWindow = false
                }
            };
            proc.StartInfo.ArgumentList.Add("write");
            proc.StartInfo.ArgumentList.Add(tseFile);
            proc.StartInfo.ArgumentList.Add(content64);
            proc.Start();
            proc.WaitForExit();
            // Only the exit code reports the result; standard output is not redirected for writes.
            int exitCode = proc.ExitCode;

            switch (exitCode)
            {
                case 1:
                    throw new Exception("invalid command line params");
                case 2:
                    throw new Exception($"tse file ({tseFile}) does not exist");
                case 3:
                    throw new Exception("invalid command. Use (read, write)");
                case 4:
                    throw new Exception("error while reading tse file");
                case 5:
                    throw new Exception("invalid input base64 string or len is not 512 byte");
                case 6:
                    throw new Exception("error writing to tse");
                case 0:
                    break;
                default:
                    throw new Exception("Invalid exit code");
            }
        }

        #endregion
    }
}
