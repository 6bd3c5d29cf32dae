/*
 * One network message: a type id, the BaseMsgType byte the controller sets for the game server,
 * and a body of values. The Add overloads append values in order and the Read methods take them
 * back in the same order. All numbers are little-endian; a string is a ushort byte count followed
 * by its UTF-8 bytes. On the socket a message travels as one frame: uint length of the rest,
 * uint type id, byte BaseMsgType, then the body. The game server stand-in compiles this file in
 * too, so both ends share the framing. Reading past the end of a body throws
 * EndOfStreamException.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace USocket.Messages
{
    public class UMessage
    {
        private uint nMsgType;
        private List<byte> Body = new List<byte>();
        private int nReadPos;

        public UMessage(uint msgType)
        {
            nMsgType = msgType;
        }

        /// <summary>
        /// The message's type id.
        /// </summary>
        public uint MsgType { get { return nMsgType; } }

        /// <summary>
        /// The server the message is meant for (0 = the login/gate server).
        /// </summary>
        public byte BaseMsgType { get; set; }

        public void Add(byte value) { AddRaw(value, 1); }
        public void Add(sbyte value) { AddRaw((byte)value, 1); }
        public void Add(bool value) { AddRaw(value ? 1UL : 0UL, 1); }
        public void Add(ushort value) { AddRaw(value, 2); }
        public void Add(int value) { AddRaw((uint)value, 4); }
        public void Add(uint value) { AddRaw(value, 4); }
        public void Add(long value) { AddRaw((ulong)value, 8); }

        public void Add(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            AddRaw((ulong)bytes.Length, 2);
            Body.AddRange(bytes);
        }

        public byte ReadByte() { return (byte)ReadRaw(1); }
        public sbyte ReadSByte() { return (sbyte)(byte)ReadRaw(1); }
        public ushort ReadUShort() { return (ushort)ReadRaw(2); }
        public int ReadInt() { return (int)(uint)ReadRaw(4); }
        public uint ReadUInt() { return (uint)ReadRaw(4); }
        public long ReadLong() { return (long)ReadRaw(8); }

        public string ReadString()
        {
            int len = (int)ReadRaw(2);
            CheckRead(len);
            string value = Encoding.UTF8.GetString(Body.GetRange(nReadPos, len).ToArray());
            nReadPos += len;
            return value;
        }

        /// <summary>
        /// Writes the message to a stream as one frame.
        /// </summary>
        public void WriteFrame(Stream stream)
        {
            byte[] frame = new byte[4 + 4 + 1 + Body.Count];
            PutRaw(frame, 0, (ulong)(5 + Body.Count), 4);
            PutRaw(frame, 4, nMsgType, 4);
            frame[8] = BaseMsgType;
            Body.CopyTo(frame, 9);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads one frame from a stream. Returns null when the stream ends cleanly before a frame;
        /// throws EndOfStreamException when it ends inside one.
        /// </summary>
        public static UMessage ReadFrame(Stream stream)
        {
            byte[] head = new byte[4];
            if (!ReadFully(stream, head, true))
            {
                return null;
            }
            uint len = (uint)GetRaw(head, 0, 4);
            byte[] frame = new byte[len];
            ReadFully(stream, frame, false);

            UMessage msg = new UMessage((uint)GetRaw(frame, 0, 4));
            msg.BaseMsgType = frame[4];
            for (int i = 5; i < frame.Length; i++)
            {
                msg.Body.Add(frame[i]);
            }
            return msg;
        }

        private void AddRaw(ulong value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                Body.Add((byte)(value >> (8 * i)));
            }
        }

        private ulong ReadRaw(int size)
        {
            CheckRead(size);
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (ulong)Body[nReadPos + i] << (8 * i);
            }
            nReadPos += size;
            return value;
        }

        private void CheckRead(int size)
        {
            if (nReadPos + size > Body.Count)
            {
                throw new EndOfStreamException("UMessage " + nMsgType + ": read past the end of the body");
            }
        }

        private static void PutRaw(byte[] buffer, int offset, ulong value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * i));
            }
        }

        private static ulong GetRaw(byte[] buffer, int offset, int size)
        {
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (ulong)buffer[offset + i] << (8 * i);
            }
            return value;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool allowCleanEnd)
        {
            int got = 0;
            while (got < buffer.Length)
            {
                int n = stream.Read(buffer, got, buffer.Length - got);
                if (n <= 0)
                {
                    if (got == 0 && allowCleanEnd)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("UMessage: stream ended inside a frame");
                }
                got += n;
            }
            return true;
        }
    }
}
