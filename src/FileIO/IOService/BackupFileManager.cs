using System;
using System.IO;
using System.Linq;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.Equipments.Properties;

namespace Keyence.LJNavigator.FileIO.IOService
{
    /// <summary>
    /// Reads and writes controller backup files.
    /// </summary>
    public static class BackupFileManager
    {
        // A backup file is this header, the active program number, and the program settings and
        // the device environment, each after its length.
        private const string FileHeader = "CONTROLLER-BACKUP-1";

        /// <summary>Writes a backup file.</summary>
        /// <param name="path">The file.</param>
        /// <param name="programNo">The active program number.</param>
        /// <param name="settings">The program settings.</param>
        /// <param name="deviceEnvironment">The device environment (the unit list).</param>
        /// <returns>Whether the file was written, and the reason when it was not.</returns>
        public static Tuple<bool, string> SaveFile(string path, int programNo, byte[] settings, byte[] deviceEnvironment)
        {
            try
            {
                using (var writer = new BinaryWriter(File.Create(path)))
                {
                    writer.Write(FileHeader);
                    writer.Write(programNo);
                    writer.Write(settings.Length);
                    writer.Write(settings);
                    writer.Write(deviceEnvironment.Length);
                    writer.Write(deviceEnvironment);
                }
                return Tuple.Create(true, string.Empty);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return Tuple.Create(false, exception.Message);
            }
        }

        /// <summary>Reads a backup file taken from a controller with the units of <paramref name="config"/>.</summary>
        /// <param name="path">The file.</param>
        /// <param name="config">The system configuration of the controller to restore.</param>
        /// <returns>The program settings (null when the file is refused), the active program number, and the reason for a refusal.</returns>
        public static Tuple<byte[], int, string> LoadFile(string path, SystemConfig config)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    if (reader.ReadString() != FileHeader)
                    {
                        return Refuse(LocalizeResource.ErrorMsgInvalidFile);
                    }
                    var programNo = reader.ReadInt32();
                    var settings = ReadBlock(reader);
                    var deviceEnvironment = ReadBlock(reader);
                    if (!deviceEnvironment.SequenceEqual(config.GetDeviceEnvironmentBytes()))
                    {
                        return Refuse(LocalizeResource.ErrorMsgUnitMismatch);
                    }
                    return Tuple.Create(settings, programNo, string.Empty);
                }
            }
            catch (EndOfStreamException)
            {
                return Refuse(LocalizeResource.ErrorMsgInvalidFile);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return Refuse(exception.Message);
            }
        }

        private static byte[] ReadBlock(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            var block = reader.ReadBytes(length);
            if (length < 0 || block.Length != length)
            {
                throw new EndOfStreamException();
            }
            return block;
        }

        private static Tuple<byte[], int, string> Refuse(string message)
        {
            return Tuple.Create((byte[])null, 0, message);
        }
    }
}
