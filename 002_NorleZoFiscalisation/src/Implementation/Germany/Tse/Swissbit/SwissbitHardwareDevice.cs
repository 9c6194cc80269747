/*
 * Represents a device found as a pair of files in a drive root. It carries its parsed status from
 * the base class plus the two file paths. Static methods scan drives for the pair, read the
 * 512-byte status file to build each device, and filter devices by initialization state.
 * CreateInterface then wraps the paths in a file communication object for a SwissbitHardware
 * instance.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using static NorleZo.Fiscalisation.FiscalModulCreator;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit
{
    public class SwissbitHardwareDevice : SwissbitStatus
    {
        #region Constants

        private const FileOptions FileFlagNoBuffering = (FileOptions)0x20000000;

        #endregion

        #region Constructors

        /// <summary>
        /// The base constructor runs first, so a status array whose length is not 512 throws before
        /// the path arguments are checked.
        /// </summary>
        public SwissbitHardwareDevice(string statusFilePath, string communicationFilePath, byte[] statusBytes)
            : base(statusBytes)
        {
            if (string.IsNullOrEmpty(statusFilePath))
                throw new ArgumentNullException(nameof(statusFilePath));
            if (string.IsNullOrEmpty(communicationFilePath))
                throw new ArgumentNullException(nameof(communicationFilePath));
            if (statusBytes == null)
                throw new ArgumentNullException(nameof(statusBytes));
            StatusFilePath = statusFilePath;
            CommunicationFilePath = communicationFilePath;
        }

        #endregion

        #region Public properties

        public string StatusFilePath { get; }

        public string CommunicationFilePath { get; }

        #endregion

        #region Public methods

        public override string ToString()
        {
            // Prefixes the drive root, so a status file at E:\TSE_INFO.DAT gives text starting
            // with E:\ followed by the base class's serial, state and form factor.
            return Path.GetPathRoot(StatusFilePath) + ": " + base.ToString();
        }

        public SwissbitHardware CreateInterface(ILogger logger)
        {
            return new SwissbitHardware(new SwissbitFileCommunication(StatusFilePath,
                CommunicationFilePath, logger), logger, "NOT USED");
        }

        #endregion

        #region Public static methods

        public static IEnumerable<SwissbitHardwareDevice> GetLocalSecuritySystems()
        {
            // Lazy: drives are probed and status files read only as the caller enumerates. An
            // exception while reading one ends the enumeration.
            foreach (DriveInfo systemDrive in DriveInfo.GetDrives().Where(w =>
                         w.DriveType == DriveType.Removable || w.DriveType == DriveType.Fixed ||
                         w.DriveType == DriveType.Unknown))
            {
                //root
                string communcationFile = Path.Combine(systemDrive.RootDirectory.FullName, @"TSE_COMM.DAT");
                string statusFile = Path.Combine(systemDrive.RootDirectory.FullName, @"TSE_INFO.DAT");

                // A device is reported only when both TSE_COMM.DAT and TSE_INFO.DAT sit in the
                // drive root.
                if (File.Exists(communcationFile))
                {
                    if (File.Exists(statusFile))
                    {
                        yield return new SwissbitHardwareDevice(statusFile,
                            communcationFile, ReadStatusFile(statusFile));
                    }

                }
            }
        }

        public static IEnumerable<SwissbitHardwareDevice> GetNewLocalSecuritySystems(bool reUse, params string[] tseSerialExceptionList)
        {
            foreach (SwissbitHardwareDevice localSecuritySystem in GetLocalSecuritySystems())
            {
                if (localSecuritySystem.TseInitializationState == TseInitializationState.Uninitialized)
                {
                    yield return localSecuritySystem;
                }

                // Initialized devices come back only when reUse is true and their serial is absent
                // from the list. Passing null for the list returns none of them, because the
                // null-conditional result is null, not false.
                if (localSecuritySystem.TseInitializationState == TseInitializationState.Initialized && reUse)
                {
                    // Contains compares strings exactly, so list entries must match the lowercase
                    // hex form of TseSerial.
                    if (tseSerialExceptionList?.Contains(localSecuritySystem.TseSerial) == false)
                    {
                        yield return localSecuritySystem;
                    }
                }
            }
        }

        public static byte[] ReadStatusFile(string statusFile)
        {
            byte[] bytearray = new byte[512];
            // The FileStream path is used on Windows, or when the cache has an entry named
            // SwissbitCreator. Otherwise Linux goes through the external helper, and other systems
            // throw.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || ObjectCache.ContainsKey(nameof(SwissbitCreator)))
            {
                using (FileStream fs = new FileStream(statusFile, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096, FileOptions.WriteThrough | FileFlagNoBuffering))
                {
                    // Read can return fewer than 512 bytes; any unread positions stay zero, and
                    // the base constructor still receives a 512-byte array.
                    fs.Read(bytearray, 0, 512);
                    fs.Flush();
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                bytearray = TseFileAccess.ReadBytesFromFile(statusFile);
            }
            else
            {
                throw new NotSupportedException("Os not supported.");
            }


            return bytearray;
        }

        #endregion
    }
}
