/*
 * The packets of the link between the program and the hardware service. A packet is CommandNo (1
 * byte), CommandDirection (1 byte), the payload length (Int32, little endian) and the payload.
 */
using System;
using System.IO;

namespace DeviceHelp
{
    public enum CommandDirection : byte
    {
        Send,
        Recv
    }

    public enum CommandNo : byte
    {
        LcdConfigs,
        UpdateLcdConfig,
        GetVersion,
        SetTemperatureType,
        HardwareInfo,
        Hardware_Data
    }

    public interface ICombination
    {
        CommandDirection cmdType { get; }
        CommandNo Cmd { get; }
        byte[] Data { get; }
    }

    public class Combination : ICombination
    {
        public CommandDirection cmdType { get; private set; }
        public CommandNo Cmd { get; private set; }
        public byte[] Data { get; private set; }

        public Combination(CommandDirection cmdType, CommandNo cmd, byte[] data)
        {
            this.cmdType = cmdType;
            this.Cmd = cmd;
            this.Data = data ?? new byte[0];
        }

        public void Write(Stream stream)
        {
            var packet = new byte[6 + Data.Length];
            packet[0] = (byte)Cmd;
            packet[1] = (byte)cmdType;
            Array.Copy(BitConverter.GetBytes(Data.Length), 0, packet, 2, 4);
            Array.Copy(Data, 0, packet, 6, Data.Length);
            stream.Write(packet, 0, packet.Length);
            stream.Flush();
        }

        /// <summary>
        /// The next packet of the stream, or null once the stream has ended.
        /// </summary>
        public static Combination Read(Stream stream)
        {
            var head = ReadBytes(stream, 6);
            if (head == null) return null;
            var data = ReadBytes(stream, BitConverter.ToInt32(head, 2));
            if (data == null) return null;
            return new Combination((CommandDirection)head[1], (CommandNo)head[0], data);
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int offset = 0, n; offset < count; offset += n)
            {
                n = stream.Read(buffer, offset, count - offset);
                if (n <= 0) return null;
            }
            return buffer;
        }
    }
}
