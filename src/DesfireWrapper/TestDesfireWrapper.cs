/*
 * Bridges smart-card events to a peer that exchanges length-prefixed JSON over standard input and
 * output. The constructor kills other processes named "cardreader", builds the form, subscribes to
 * the static Card.CardReader events and starts polling, then starts a background thread that
 * answers "savetocardreader" commands by passing the message's cid to
 * insertedCard.SelectApplication. Card events are marshalled onto the UI thread; an insertion
 * stores insertedCard, reads the card's data, AES-encrypts the text before the first NUL and sends
 * it as "cardinserted", and a removal sends "removed" once. insertedCard is written on the UI
 * thread and read by the message thread. Card.Card.CardForm is set to this form before each card
 * call.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.IO;

namespace com.sylavel.DesfireWrapper
{
    public partial class TestDesfireWrapper : Form
    {

        /// <summary>
        /// Becomes true once an insertion has been reported, so that a later removal sends
        /// "removed" only after a reported insertion, and only once.
        /// </summary>
        bool CardInserted;
        /// <summary>
        /// Card from the latest OnCardChange, or null after a removal; read by the message thread
        /// to decide between writing to the card and answering "removed".
        /// </summary>
        private Card.Card insertedCard=null;

        public TestDesfireWrapper()
        {
            // Captured by the reader thread's lambda and used to measure the gap since the
            // previous save command that took the first branch.
            System.DateTime lastSaveTime = System.DateTime.Now;
            Process current = Process.GetCurrentProcess();
            JObject message;

            foreach (Process process in Process.GetProcesses())
            {
                // Skipping our own id keeps this process alive even though its name may also be
                // "cardreader".
                if (process.Id != current.Id)
                {
                    if (process.ProcessName == "cardreader")
                    {
                        process.Kill();
                    }
                }
            }

            InitializeComponent();
            // Polling is stopped when the application exits.
            Application.ApplicationExit += new EventHandler(this.OnApplicationExit);
            TextBoxDetail.Text =
                "-------------------------------------------------------------------------------------------------------------------------" + Environment.NewLine +
                "Card Number and Expiration date depends on your own CARD " + Environment.NewLine +
                "Please complete Card.cs to complete code depending on your card filesystem." + Environment.NewLine +
                "-------------------------------------------------------------------------------------------------------------------------" + Environment.NewLine;

            // Handlers are attached before Poll, so events raised as soon as polling starts reach
            // the form.
            Card.CardReader.OnCardChange +=
                new Card.CardChangeHandler(this.OnCardChange);
            Card.CardReader.OnReaderStatusChange +=
                new Card.CardReaderChangeHandler(this.OnCardReaderStatusChange);
            Card.CardReader.OnError +=
                new Card.CardExceptionHandler(this.OnError);

            Card.CardReader.Poll();

            // Chrome's messages are read on a thread of their own, so that the constructor returns and the form runs
            new Thread(() =>
            {
                // ReadChromeApp blocks on standard input, so this loop sleeps between messages and
                // ends when it returns null.
                while ((message = ReadChromeApp()) != null)
                {

                    // Any exception from reading the message or from the card call is answered
                    // with "error: " plus its message, and the loop goes on to the next message.
                    try
                    {
                   
                        System.DateTime messageTime = System.DateTime.Now;
                        double sinceLastSave = messageTime.Subtract(lastSaveTime).TotalMilliseconds;

                        // Only save commands get a reply. Example: constructor at 0 ms, command at
                        // 1000 ms takes this branch and sets lastSaveTime to 1000; one at 1200 ms
                        // (200 ms gap) falls to the next branches, which do the same work but
                        // leave lastSaveTime; one at 1600 ms (600 ms gap) takes this branch again.
                        if (message["command"].Value<string>() == "savetocardreader" && sinceLastSave > 500)
                        {
                            if (insertedCard != null)
                            {
                                var value = message["cid"].Value<string>();
                                Card.Card.CardForm = this;
                                // The cid text is sent as UTF-8 bytes, and the application number
                                // is the string "343434" parsed as a decimal number; the call's
                                // result is returned as the response value.
                                WriteChromeApp("cardreaderresponse", insertedCard.SelectApplication(System.Convert.ToUInt32("343434"), System.Text.Encoding.UTF8.GetBytes(value)));
                            }
                            else
                            {
                                // With no card present the peer is told "removed" instead.
                                WriteChromeApp("cardreaderresponse", "removed");
                            }
                            lastSaveTime = messageTime;
                        }
                        else if (insertedCard != null && message["command"].Value<string>() == "savetocardreader")
                        {
                            var value = message["cid"].Value<string>();
                            Card.Card.CardForm = this;
                            WriteChromeApp("cardreaderresponse", insertedCard.SelectApplication(System.Convert.ToUInt32("343434"), System.Text.Encoding.UTF8.GetBytes(value)));
                        }
                        else if (message["command"].Value<string>() == "savetocardreader")
                        {
                            WriteChromeApp("cardreaderresponse", "removed");
                        }
                    }
                    catch (System.Exception e) { WriteChromeApp("cardreaderresponse", "error: " + e.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            Card.CardReader.StopPoll();
        }

        //
        // Pass notifications of exceptions from the CardReader thread to the user
        //
        private void OnError(System.Exception e)
        {

            // When BeginInvokeIfRequired returns true the call has been handed off, so this
            // invocation stops; the body runs only when it returns false.
            if (this.BeginInvokeIfRequired(new Card.CardExceptionHandler(this.OnError), e))
                return;

            // A null exception is ignored; otherwise the full text is appended, followed by a
            // blank line.
            if (e != null) this.TextBoxDetail.Text += e.ToString() + Environment.NewLine + Environment.NewLine;

        }

        //
        // Pass changes in the reader status from the CardReader thread to the user interface
        //
        private void OnCardReaderStatusChange(string reader, string status, string atr)
        {

            if (this.BeginInvokeIfRequired(new Card.CardReaderChangeHandler(this.OnCardReaderStatusChange), reader, status, atr))
                return;

            this.TextBoxReader.Text = reader;
            this.TextBoxStatus.Text = status;
            this.TextBoxATR.Text = atr;

        }

        //
        // Pass changes in the smart card inserted into the selected PCSC reader from the CardReader thread to the user interface
        //
        private void OnCardChange(Card.Card card)
        {
            try
            {
                if (this.BeginInvokeIfRequired(new Card.CardChangeHandler(this.OnCardChange), card))
                     return;
                // Stored before the text boxes are updated, so the message thread sees the new
                // card (or null) right away.
                insertedCard = card;

                // A null card means removal and blanks all three fields.
                this.TextBoxUID.Text = card == null ? "" : card.UID;
                this.TextBoxNumber.Text = card == null ? "" : card.PAN;
                this.TextBoxExpirationDate.Text = card == null ? "" : card.ExpirationDate.ToString();

                if (card != null)
                {
                    // An insertion triggers the same read as the Read Data button, which reports
                    // "cardinserted" to the peer.
                    ReadData_Click(null, null);
                }
                else
                {
                    // The flag is cleared here, so repeated null events send "removed" only once.
                    if (CardInserted)
                    {
                        WriteChromeApp("cardinserted", "removed");
                        CardInserted = false;
                    }                 
                }
            }
            catch (System.Exception ex)
            {
                // Failures from the card calls or the peer write are shown in the detail box.
                OnError(ex);
            }
            

        }

        private void SelectApp(object sender, EventArgs e)
        {
            
        }

        private void SaveData_Click(object sender, System.EventArgs e)
        {
            Card.Card.CardForm = this;

            if (insertedCard == null)
                return;

            // The customer number text is encoded as UTF-8 and written through SelectApplication
            // with the same application number; the result is not used.
            byte[] cardValue = System.Text.Encoding.UTF8.GetBytes(textBox1.Text);
            insertedCard.SelectApplication(System.Convert.ToUInt32("343434"), cardValue);

        }

        private void ReadData_Click(object sender, System.EventArgs e)
        {
            try
            {
                Card.Card.CardForm = this;

                // With no card inserted this throws NullReferenceException, which the catch below
                // passes to OnError.
                string data = insertedCard.ReadData(System.Convert.ToUInt32("343434"));

                richTextBox1.Text = data;

                // Keeps the text before the first NUL. Example: "12345\0\0\0" gives "12345"; text
                // without a NUL is kept whole.
                string customerNumber = data.Split('\0')[0];

                // The encrypted bytes are the IV followed by the ciphertext, sent as Base64.
                string encryptedString = Convert.ToBase64String(Aes_Encrypt(customerNumber));

                // The one-second pause runs on the UI thread and blocks the form before the report
                // is sent.
                System.Threading.Thread.Sleep(1000);

                CardInserted = true;
                WriteChromeApp("cardinserted", encryptedString);
            }
            catch (System.Exception ex)
            {
                OnError(ex);
            }
        }

        /// <summary>
        /// Reverses Aes_Encrypt: the first block-size bytes are the IV and the rest is CBC
        /// ciphertext. Example: 32 input bytes split into a 16-byte IV and 16 bytes of ciphertext.
        /// Input shorter than 16 bytes makes the array length negative and throws.
        /// </summary>
        public string Aes_Decrypt(byte[] cipherTextCombined)
        {

            string key = System.Configuration.ConfigurationManager.AppSettings["AesKey"];

            // The key bytes come from the "AesKey" app setting in the system default encoding;
            // assigning Key throws unless they total 16, 24 or 32 bytes.
            byte[] keyBytes = Encoding.Default.GetBytes(key);

         
            string plainText = null;

            using (Aes encAlg = Aes.Create())
            {

                encAlg.Key = keyBytes;

                // Create byte arrays
                byte[] iv = new byte[encAlg.BlockSize / 8];
                // AES has a 128-bit block size, so the IV is 16 bytes.
                byte[] encrypted = new byte[cipherTextCombined.Length - iv.Length];

                // Copy data into byte arrays
                Array.Copy(cipherTextCombined, iv, iv.Length);
                Array.Copy(cipherTextCombined, iv.Length, encrypted, 0, encrypted.Length);

                // Set encryptor iv
                encAlg.IV = iv;
                encAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

                // Create decryptor object
                ICryptoTransform trans = encAlg.CreateDecryptor(encAlg.Key, encAlg.IV);

                // Fill memory for decryption
                using (MemoryStream memory = new MemoryStream(encrypted))
                {

                    // Read stream
                    using (CryptoStream stream = new CryptoStream(memory, trans, CryptoStreamMode.Read))
                    {

                        // Read stream
                        using (StreamReader reader = new StreamReader(stream))
                        {

                            // Return string
                            plainText = reader.ReadToEnd();

                        }

                    }

                }

            }

            // The StreamReader decodes the plaintext as UTF-8 unless a byte order mark says
            // otherwise, matching the StreamWriter used in Aes_Encrypt.
            return plainText;

        }

        public void WriteData(string value)
        {
            // Appends rather than replaces the customer number text.
            textBox1.Text += value;
        }

        public void ReadDataValue(string value)
        {
            // Appends to the read-data box, which ReadData_Click otherwise overwrites.
            richTextBox1.Text += value;
        }

        /// <summary>
        /// Sends {"method":…,"value":…} as compact JSON preceded by its UTF-8 byte length in four
        /// little-endian bytes. Example: a 300-byte message is preceded by 2C 01 00 00.
        /// </summary>
        public void WriteChromeApp(JToken method, JToken value)
        {
            // Create output object
            var JsonOut = new JObject();
             JsonOut["method"] = method;
           
              // Generate value for out stream
              JsonOut["value"] = value;

            // Generate output String
            var JsonString = JsonOut.ToString(Formatting.None);

            var bytes = Encoding.UTF8.GetBytes(JsonString);
            var stream = Console.OpenStandardOutput();
            stream.WriteByte((byte)((bytes.Length >> 0) & 0xFF));
            stream.WriteByte((byte)((bytes.Length >> 8) & 0xFF));
            stream.WriteByte((byte)((bytes.Length >> 16) & 0xFF));
            stream.WriteByte((byte)((bytes.Length >> 24) & 0xFF));
            stream.Write(bytes, 0, bytes.Length);
            // Flushing pushes the message to the peer at once instead of leaving it buffered.
            stream.Flush();



        }

        /// <summary>
        /// Reads one message: a four-byte length decoded by BitConverter in machine byte order,
        /// then that many bytes of UTF-8 JSON. Example: header 05 00 00 00 means a 5-byte body.
        /// </summary>
        public JObject ReadChromeApp()
        {
            var input = Console.OpenStandardInput();

            // 4 byte header for receive event
            byte[] bytes = new byte[4];
            input.Read(bytes, 0, 4);
            
            int length = BitConverter.ToInt32(bytes, 0);
            // Get text input
            byte[] buffer = new byte[length];
            // Read may return fewer bytes than requested, so it is repeated until the body is
            // complete or the stream ends, in which case the rest of the buffer stays zero.
            for (int read = 0, count; read < length && (count = input.Read(buffer, read, length - read)) > 0; read += count)
            {
            }

            var output = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(buffer));

            return output;
        }

        /// <summary>
        /// Generates a fresh random 16-byte IV on each call, so the same text encrypts differently
        /// each time. The output is IV followed by ciphertext, the layout Aes_Decrypt expects.
        /// Example: "12345" is 5 UTF-8 bytes, padded to one 16-byte block, giving 32 bytes and 44
        /// Base64 characters.
        /// </summary>
        public byte[] Aes_Encrypt(string plainText)
        {

            string key = System.Configuration.ConfigurationManager.AppSettings["AesKey"];

            byte[] keyBytes = Encoding.Default.GetBytes(key);         
            byte[] iv = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(iv);
            }

            byte[] encrypted;
            byte[] cipherTextCombined;

            // Set encryption type
            using (Aes encAlg = Aes.Create())
            {

                // Set encryptor keys
                encAlg.Key = keyBytes;
                encAlg.IV = iv;
                 encAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

                // Create encrypt object
                ICryptoTransform encryptor = encAlg.CreateEncryptor(encAlg.Key, encAlg.IV);

                // Create memory for encryption
                using (MemoryStream memory = new MemoryStream())
                {

                    // Assign memory to encryptor
                    using (CryptoStream stream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                    {

                        // Disposing the writer closes the CryptoStream, which writes the final
                        // padded block; ToArray still works after the MemoryStream is closed.
                        using (StreamWriter writer = new StreamWriter(stream))
                        {

                            // Write text in memory
                            writer.Write(plainText);

                        }

                        // Encrypt value
                        encrypted = memory.ToArray();

                    }

                }

            }

            // Return encryption
            cipherTextCombined = new byte[iv.Length + encrypted.Length];
            // The IV is placed first so the decrypting side can split it off by length.
            Array.Copy(iv, 0, cipherTextCombined, 0, iv.Length);
            Array.Copy(encrypted, 0, cipherTextCombined, iv.Length, encrypted.Length);
           return cipherTextCombined;
        }
    }
}
