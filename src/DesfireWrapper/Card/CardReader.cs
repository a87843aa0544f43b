/*
 * Poll starts a background thread running Watch. Watch opens a context, takes the first reader and
 * waits on SCardGetStatusChange in 500 ms steps. Each change is raised as a status text with the
 * ATR in hex. A present card that is not mute is connected in a context of its own and raised
 * through OnCardChange, and its removal is raised as null. Any exception goes to OnError;
 * everything is then released, null is raised if a card was connected, and the loop starts over
 * after a second. All events run on the watch thread.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace com.sylavel.DesfireWrapper.Card
{
    public delegate void CardChangeHandler(Card card);
    public delegate void CardReaderChangeHandler(string reader, string status, string atr);
    public delegate void CardExceptionHandler(Exception e);

    //
    // Watches the first PC/SC reader on a thread of its own and raises its changes as events.
    // PC/SC comes from winscard.dll, mapped for Mono to pcsclite by DesfireWrapper.dll.config;
    // its DWORD and LONG are as wide as a pointer there, hence IntPtr.
    //
    public static class CardReader
    {
        public static event CardChangeHandler OnCardChange;
        public static event CardReaderChangeHandler OnReaderStatusChange;
        public static event CardExceptionHandler OnError;

        /// <summary>
        /// Bit values of the PC/SC SCARD_STATE flags.
        /// </summary>
        private const long StateChanged = 0x2, StateUnavailable = 0x8, StateEmpty = 0x10, StatePresent = 0x20, StateMute = 0x200;
        /// <summary>
        /// SCARD_E_TIMEOUT, returned when nothing changed within the wait.
        /// </summary>
        private const uint ErrorTimeout = 0x8010000A;

        private static Thread thread;
        /// <summary>
        /// Volatile, so that the watch thread sees the false written by StopPoll.
        /// </summary>
        private static volatile bool polling;

        public static void Poll()
        {
            polling = true;
            // A background thread, so the process can still end without StopPoll being called.
            thread = new Thread(Watch) { IsBackground = true };
            thread.Start();
        }

        public static void StopPoll()
        {
            polling = false;
            // The watch thread checks the flag after each 500 ms wait or 1 s pause, so Join
            // returns soon after, unless an event handler blocks.
            thread?.Join();
        }

        private static void Watch()
        {
            while (polling)
            {
                IntPtr context = IntPtr.Zero, cardContext = IntPtr.Zero, cardHandle = IntPtr.Zero;
                try
                {
                    // Scope 2 is SCARD_SCOPE_SYSTEM.
                    Check(SCardEstablishContext((IntPtr)2, IntPtr.Zero, IntPtr.Zero, out context));
                    // dwCurrentState starts at 0, unaware, so the first call returns at once with
                    // the reader's present state. rgbAtr must match the 33-byte SizeConst.
                    var state = new SCARD_READERSTATE { szReader = FirstReader(context), rgbAtr = new byte[33] };

                    while (polling)
                    {
                        // One reader is watched. The 500 ms timeout lets the loop notice polling
                        // turning false.
                        IntPtr result = SCardGetStatusChange(context, (IntPtr)500, ref state, (IntPtr)1);
                        if ((uint)(long)result == ErrorTimeout)
                            continue;
                        Check(result);

                        long flags = (long)state.dwEventState;
                        // The state just seen, without the CHANGED bit, becomes the current state,
                        // so the next call waits until something differs.
                        state.dwCurrentState = (IntPtr)(flags & ~StateChanged);
                        OnReaderStatusChange?.Invoke(state.szReader, Status(flags),
                            string.Concat(state.rgbAtr.Take((int)state.cbAtr).Select(b => b.ToString("X2"))));

                        // A mute card, one that is present but does not answer, counts as absent.
                        bool present = (flags & StatePresent) != 0 && (flags & StateMute) == 0;
                        if (present && cardHandle == IntPtr.Zero)
                        {
                            // The card gets a context of its own, so that its commands need not wait for this one
                            Check(SCardEstablishContext((IntPtr)2, IntPtr.Zero, IntPtr.Zero, out cardContext));
                            // Share mode 2 is shared, and protocols 3 allows T=0 or T=1. The
                            // negotiated protocol is passed to Card for its request header.
                            Check(SCardConnect(cardContext, state.szReader, (IntPtr)2, (IntPtr)3, out cardHandle, out IntPtr protocol));
                            OnCardChange?.Invoke(new Card(cardHandle, protocol));
                        }
                        else if (!present && cardHandle != IntPtr.Zero)
                        {
                            // The card is disconnected before listeners hear null, so they cannot
                            // reach a stale handle.
                            Release(ref cardContext, ref cardHandle);
                            OnCardChange?.Invoke(null);
                        }
                    }
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }

                // Read before Release zeroes the handle.
                bool hadCard = cardHandle != IntPtr.Zero;
                Release(ref cardContext, ref cardHandle);
                if (context != IntPtr.Zero)
                    SCardReleaseContext(context);
                if (hadCard)
                    OnCardChange?.Invoke(null);
                // With no reader attached, listing readers fails, so OnError fires about once a
                // second until one appears.
                if (polling)
                    Thread.Sleep(1000);
            }
        }

        private static string FirstReader(IntPtr context)
        {
            IntPtr size = IntPtr.Zero;
            // The first call, with no buffer, only returns the size of the list. The list is a
            // multi-string such as "A\0B\0\0", of which the first name is kept.
            Check(SCardListReaders(context, null, null, ref size));
            var names = new byte[(long)size];
            Check(SCardListReaders(context, null, names, ref size));
            return Encoding.ASCII.GetString(names).Split('\0')[0];
        }

        private static string Status(long flags)
        {
            // Tested in this order because flags combine; for example, 0x222 (mute, present and
            // changed) gives "Card mute".
            if ((flags & StateMute) != 0) return "Card mute";
            if ((flags & StatePresent) != 0) return "Card present";
            if ((flags & StateEmpty) != 0) return "No card";
            if ((flags & StateUnavailable) != 0) return "Reader unavailable";
            return "Unknown";
        }

        private static void Release(ref IntPtr cardContext, ref IntPtr cardHandle)
        {
            if (cardHandle != IntPtr.Zero)
                SCardDisconnect(cardHandle, IntPtr.Zero);
            if (cardContext != IntPtr.Zero)
                SCardReleaseContext(cardContext);
            // Zeroed, so that callers see no card and a second Release does nothing.
            cardHandle = cardContext = IntPtr.Zero;
        }

        /// <summary>
        /// Any non-zero result is an error; for example, a timeout becomes "PC/SC error
        /// 0x8010000A". Card.Transmit uses this check too.
        /// </summary>
        internal static void Check(IntPtr result)
        {
            if (result != IntPtr.Zero)
                throw new Exception(string.Format("PC/SC error 0x{0:X8}", (uint)(long)result));
        }

        /// <summary>
        /// Field order follows SCARD_READERSTATE, with the ATR inline; 33 bytes is pcsclite's
        /// MAX_ATR_SIZE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct SCARD_READERSTATE
        {
            public string szReader;
            public IntPtr pvUserData;
            public IntPtr dwCurrentState;
            public IntPtr dwEventState;
            public IntPtr cbAtr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
            public byte[] rgbAtr;
        }

        /// <summary>
        /// cbPciLength is the size of this struct itself, as Card.Transmit fills it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SCARD_IO_REQUEST
        {
            public IntPtr dwProtocol;
            public IntPtr cbPciLength;
        }

        [DllImport("winscard.dll")]
        private static extern IntPtr SCardEstablishContext(IntPtr scope, IntPtr reserved1, IntPtr reserved2, out IntPtr context);

        [DllImport("winscard.dll")]
        private static extern IntPtr SCardReleaseContext(IntPtr context);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr SCardListReaders(IntPtr context, string groups, byte[] readers, ref IntPtr size);

        [DllImport("winscard.dll")]
        private static extern IntPtr SCardGetStatusChange(IntPtr context, IntPtr timeout, ref SCARD_READERSTATE state, IntPtr count);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr SCardConnect(IntPtr context, string reader, IntPtr shareMode, IntPtr protocols, out IntPtr card, out IntPtr protocol);

        [DllImport("winscard.dll")]
        private static extern IntPtr SCardDisconnect(IntPtr card, IntPtr disposition);

        [DllImport("winscard.dll")]
        internal static extern IntPtr SCardTransmit(IntPtr card, ref SCARD_IO_REQUEST sendPci, byte[] send, IntPtr sendLength, IntPtr recvPci, byte[] recv, ref IntPtr recvLength);
    }
}
