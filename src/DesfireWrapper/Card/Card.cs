/*
 * Talks to a DESFire card through the PC/SC handle that CardReader connected. Transmit sends one
 * raw APDU with SCardTransmit, Command wraps a native DESFire instruction in such an APDU and
 * splits off the 91 status byte, and Check turns any status but 00 into an exception.
 * SelectApplication selects the application and, when the card answers A0, creates the application
 * and its file from the card level before it writes. ReadData selects the application and reads
 * the whole file back. UID instead asks the reader for the serial with a GET DATA pseudo-APDU.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace com.sylavel.DesfireWrapper.Card
{
    //
    // The MIFARE DESFire card in the reader, spoken to with native commands wrapped in ISO 7816 APDUs.
    // The customer number lives in standard data file 0 of the application that the form names.
    //
    public class Card
    {
        public static TestDesfireWrapper CardForm;

        private const byte FileNo = 0;
        private const byte FileSize = 32;

        /// <summary>
        /// Both values come from SCardConnect in CardReader, which also disconnects the handle;
        /// Card never releases it.
        /// </summary>
        private readonly IntPtr handle;
        private readonly IntPtr protocol;

        internal Card(IntPtr handle, IntPtr protocol)
        {
            this.handle = handle;
            this.protocol = protocol;
        }

        public string UID
        {
            get
            {
                // PC/SC reader command FF CA 00 00 00 returns the UID followed by 90 00; only SW1
                // is checked.
                byte[] answer = Transmit(0xFF, 0xCA, 0x00, 0x00, 0x00);
                if (answer.Length < 2 || answer[answer.Length - 2] != 0x90)
                    throw new Exception("GET DATA failed");
                // For example, 04 52 1A 6A 3C 5E 80 90 00 gives "04521A6A3C5E80".
                return string.Concat(answer.Take(answer.Length - 2).Select(b => b.ToString("X2")));
            }
        }

        // This card's filesystem holds neither
        public string PAN => "";

        public string ExpirationDate => "";

        //
        // Writes the data to the application's file, zero-padded, creating both on a blank card
        //
        public string SelectApplication(uint aid, byte[] data)
        {
            try
            {
                byte[] id = Aid(aid);
                byte status = Command(0x5A, id, out _);
                if (status == 0xA0)
                {
                    // Goes back to card level (AID 000000), creates the application with key
                    // settings 0F and one key, then selects it.
                    Check(Command(0x5A, new byte[3], out _));
                    Check(Command(0xCA, id.Concat(new byte[] { 0x0F, 0x01 }).ToArray(), out _));
                    Check(Command(0x5A, id, out _));
                    // CreateStdDataFile: file 0, plain communication, access rights EE EE, and
                    // size 32 written as 3 bytes, least significant first.
                    Check(Command(0xCD, new byte[] { FileNo, 0x00, 0xEE, 0xEE, FileSize, 0x00, 0x00 }, out _));
                }
                else
                    Check(status);

                // Six bytes of data give 32 bytes with 26 trailing zeros; 40 bytes stay 40, and
                // the card then answers 91 BE because they overrun the file.
                var padded = new byte[Math.Max(data.Length, FileSize)];
                data.CopyTo(padded, 0);
                // WriteData: file number, 3-byte offset 0, then a 3-byte length, least significant
                // first.
                Check(Command(0x3D, new byte[] { FileNo, 0, 0, 0, (byte)padded.Length, (byte)(padded.Length >> 8), 0 }.Concat(padded).ToArray(), out _));
                return "success";
            }
            catch (Exception e)
            {
                // Failures come back as text such as "error: card status 91 BE", not as
                // exceptions.
                return "error: " + e.Message;
            }
        }

        //
        // The application's file whole, zero padding kept
        //
        public string ReadData(uint aid)
        {
            Check(Command(0x5A, Aid(aid), out _));
            // ReadData with offset 0 and length 0 reads the whole file. Any zero padding decodes
            // to NUL characters.
            Check(Command(0xBD, new byte[] { FileNo, 0, 0, 0, 0, 0, 0 }, out byte[] data));
            return Encoding.UTF8.GetString(data);
        }

        // The AID's 3 bytes, least significant first
        private static byte[] Aid(uint aid)
        {
            // For example, 0x123456 gives 56 34 12.
            return new byte[] { (byte)aid, (byte)(aid >> 8), (byte)(aid >> 16) };
        }

        private static void Check(byte status)
        {
            if (status != 0x00)
                throw new Exception(string.Format("card status 91 {0:X2}", status));
        }

        // 90 INS 00 00 Lc data 00, answered with data and 91 status
        private byte Command(byte ins, byte[] data, out byte[] answer)
        {
            // For example, ins 5A with a 3-byte AID gives 90 5A 00 00 03 a0 a1 a2 00.
            byte[] response = Transmit(new byte[] { 0x90, ins, 0x00, 0x00, (byte)data.Length }.Concat(data).Concat(new byte[] { 0x00 }).ToArray());
            if (response.Length < 2 || response[response.Length - 2] != 0x91)
                throw new Exception("not a DESFire answer: " + BitConverter.ToString(response));
            answer = response.Take(response.Length - 2).ToArray();
            // SW2 is the DESFire status, and everything before SW1 is the answer data.
            return response[response.Length - 1];
        }

        private byte[] Transmit(params byte[] apdu)
        {
            var pci = new CardReader.SCARD_IO_REQUEST { dwProtocol = protocol, cbPciLength = (IntPtr)Marshal.SizeOf(typeof(CardReader.SCARD_IO_REQUEST)) };
            // 258 bytes hold up to 256 data bytes plus the two status bytes; SCardTransmit sets
            // length to the count it received.
            var response = new byte[258];
            var length = (IntPtr)response.Length;
            CardReader.Check(CardReader.SCardTransmit(handle, ref pci, apdu, (IntPtr)apdu.Length, IntPtr.Zero, response, ref length));
            return response.Take((int)length).ToArray();
        }
    }
}
