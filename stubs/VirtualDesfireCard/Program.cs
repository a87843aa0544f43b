// Stand-in for a blank MIFARE DESFire card, the device these machines lack.
// It plugs into vsmartcard's vpcd, the virtual reader of pcscd, over TCP (2-byte big-endian length, then
// the bytes) and answers the commands that Card.Card sends. Its memory lives in this process and starts blank.
// A line on standard input takes the card out of the reader; the next line puts it back.
// Usage: mono VirtualDesfireCard.exe [port, 35963 by default] [UID in hex]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace VirtualDesfireCard
{
    static class Program
    {
        static readonly byte[] Atr = { 0x3B, 0x81, 0x80, 0x01, 0x80, 0x80 };
        static byte[] uid = { 0x04, 0x52, 0x1A, 0x6A, 0x3C, 0x5E, 0x80 };

        // AID 0 is the card level, where applications are made
        static readonly Dictionary<int, Dictionary<byte, byte[]>> applications = new Dictionary<int, Dictionary<byte, byte[]>> { [0] = new Dictionary<byte, byte[]>() };
        static Dictionary<byte, byte[]> selected;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 35963;
            if (args.Length > 1)
                uid = Enumerable.Range(0, args[1].Length / 2).Select(i => Convert.ToByte(args[1].Substring(2 * i, 2), 16)).ToArray();

            do
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    NetworkStream stream = client.GetStream();
                    new Thread(() => Serve(stream)) { IsBackground = true }.Start();
                    Console.WriteLine("card in");
                    if (Console.ReadLine() == null)
                        return;
                }
                Console.WriteLine("card out");
            }
            while (Console.ReadLine() != null);
        }

        static void Serve(Stream stream)
        {
            try
            {
                while (true)
                {
                    byte[] size = Receive(stream, 2);
                    byte[] message = Receive(stream, size[0] << 8 | size[1]);
                    if (message.Length > 1)
                        Send(stream, Execute(message));
                    else if (message[0] == 4)
                        Send(stream, Atr);
                    else
                        selected = applications[0];   // power on, off or reset
                }
            }
            catch (Exception)
            {
                // taken out of the reader
            }
        }

        static byte[] Receive(Stream stream, int length)
        {
            var bytes = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = stream.Read(bytes, read, length - read)) == 0)
                    throw new EndOfStreamException();
            return bytes;
        }

        static void Send(Stream stream, byte[] bytes)
        {
            stream.Write(new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length }.Concat(bytes).ToArray(), 0, bytes.Length + 2);
        }

        static byte[] Execute(byte[] apdu)
        {
            if (apdu[0] == 0xFF && apdu[1] == 0xCA)
                return uid.Concat(new byte[] { 0x90, 0x00 }).ToArray();
            if (apdu[0] != 0x90)
                return new byte[] { 0x6E, 0x00 };

            byte[] data = apdu.Skip(5).Take(apdu.Length > 5 ? apdu[4] : 0).ToArray();
            byte status = Native(apdu[1], data, out byte[] answer);
            return answer.Concat(new byte[] { 0x91, status }).ToArray();
        }

        static byte Native(byte ins, byte[] data, out byte[] answer)
        {
            answer = new byte[0];
            switch (ins)
            {
                case 0x5A:
                    return applications.TryGetValue(Number(data, 0), out selected) ? (byte)0x00 : (byte)0xA0;
                // The key settings and key count that follow the AID are ignored here, whereas a
                // real card stores them.
                case 0xCA:
                    if (applications.ContainsKey(Number(data, 0)))
                        return 0xDE;
                    applications[Number(data, 0)] = new Dictionary<byte, byte[]>();
                    return 0x00;
                // Communication settings and access rights are ignored here, whereas a real card
                // enforces them.
                case 0xCD:
                    if (selected == null)
                        return 0xA0;
                    if (selected.ContainsKey(data[0]))
                        return 0xDE;
                    selected[data[0]] = new byte[Number(data, 4)];
                    return 0x00;
                case 0x3D:
                case 0xBD:
                    if (selected == null || !selected.TryGetValue(data[0], out byte[] file))
                        return 0xF0;
                    int offset = Number(data, 1), length = Number(data, 4);
                    if (ins == 0xBD && length == 0)
                        length = file.Length - offset;
                    if (length < 0 || offset + length > file.Length || (ins == 0x3D && data.Length != 7 + length))
                        return 0xBE;
                    if (ins == 0x3D)
                        Array.Copy(data, 7, file, offset, length);
                    else
                        answer = file.Skip(offset).Take(length).ToArray();
                    return 0x00;
                default:
                    // Any other command, authentication among them, gets 1C (illegal command)
                    // here, though a real DESFire card carries it out.
                    return 0x1C;
            }
        }

        // 3 bytes, least significant first
        static int Number(byte[] data, int index)
        {
            return data[index] | data[index + 1] << 8 | data[index + 2] << 16;
        }
    }
}
