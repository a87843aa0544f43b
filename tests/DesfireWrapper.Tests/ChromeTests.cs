using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using com.sylavel.DesfireWrapper.Card;
using Newtonsoft.Json.Linq;
using Xunit;

namespace com.sylavel.DesfireWrapper.Tests
{
    public class ChromeTests
    {
        [Fact]
        public void SavedNumberComesBackEncryptedWhenTheCardIsPutBack()
        {
            const string number = "10020030040050060070080090010020"; // fills the card's file

            using (var chrome = new Chrome())
            {
                Assert.True(Chrome.WindowShown("Desfire Card Test"), "no form while Chrome is connected");
                // With no card in the reader yet, a save is answered with "removed".
                Assert.Equal("removed", chrome.Save("100200"));

                using (var card = new VirtualCard())
                {
                    // SaveToCard retries until the program has seen the card arrive.
                    Assert.Equal("success", chrome.SaveToCard("100200"));
                    // Two saves go in one write, so the program must split back-to-back messages
                    // and answer each of them.
                    chrome.Send(Chrome.SaveCommand("300400"), Chrome.SaveCommand(number));
                    Assert.Equal("success", chrome.Next("cardreaderresponse"));
                    Assert.Equal("success", chrome.Next("cardreaderresponse"));
                    // A status command carrying a cid does not change what the card holds: the
                    // value read back below is still the last number saved.
                    chrome.Send(new JObject { ["command"] = "status", ["cid"] = "999" });

                    // Out and straight back in; the reinsertion makes the program read the file
                    // and send it as base64 under cardinserted.
                    card.TakeOutOrPutBack();
                    card.TakeOutOrPutBack();
                    string value = chrome.Next("cardinserted");
                    // Built without running the constructor, so no window is opened just to call
                    // Aes_Decrypt.
                    var form = (TestDesfireWrapper)FormatterServices.GetUninitializedObject(typeof(TestDesfireWrapper));
                    Assert.Equal(number, form.Aes_Decrypt(Convert.FromBase64String(value)));

                    card.TakeOutOrPutBack();
                    Assert.Equal("removed", chrome.Next("cardinserted"));
                }
            }
        }

        [Fact]
        public void SaveThatFailsIsAnsweredWithTheError()
        {
            using (var chrome = new Chrome())
            using (new VirtualCard())
            {
                // Forty characters overrun the 32-byte file, so the card answers BE and
                // SelectApplication turns that into text.
                Assert.Equal("error: card status 91 BE", chrome.SaveToCard(new string('7', 40)));
                // A save without a cid is answered with an error as well.
                chrome.Send(new JObject { ["command"] = "savetocardreader" });
                Assert.StartsWith("error: ", chrome.Next("cardreaderresponse"));
                // After both errors the program still saves normally.
                Assert.Equal("success", chrome.Save("300400"));
            }
        }

        [Fact]
        public void ReaderReportsTheCardComingAndGoing()
        {
            var statuses = new BlockingCollection<string>();
            var cards = new BlockingCollection<string>();
            // Events arrive on the watch thread, so they are collected thread-safely and taken
            // with timeouts.
            CardReaderChangeHandler onStatus = (reader, status, atr) => statuses.Add(reader + "|" + status + "|" + atr);
            CardChangeHandler onCard = card => cards.Add(card == null ? "none" : card.UID);
            CardReader.OnReaderStatusChange += onStatus;
            CardReader.OnCardChange += onCard;
            CardReader.Poll();
            try
            {
                Assert.True(statuses.TryTake(out string first, 20000));
                // The first status comes at once, since the watch starts unaware of the reader's
                // state; with no card, the ATR is empty.
                Assert.Equal("Virtual PCD 00 00|No card|", first);

                using (var card = new VirtualCard())
                {
                    Assert.True(cards.TryTake(out string uid, 20000));
                    Assert.Equal(VirtualCard.UID, uid);
                    Assert.Contains("Virtual PCD 00 00|Card present|3B8180018080", statuses);

                    card.TakeOutOrPutBack();
                    Assert.True(cards.TryTake(out string gone, 20000));
                    Assert.Equal("none", gone);
                    // The last status raised after removal is "No card" with an empty ATR.
                    Assert.EndsWith("|No card|", statuses.ToArray()[statuses.Count - 1]);
                }
            }
            finally
            {
                // Polling stops before the handlers are removed, so no event arrives once the
                // collections are abandoned.
                CardReader.StopPoll();
                CardReader.OnReaderStatusChange -= onStatus;
                CardReader.OnCardChange -= onCard;
            }
        }
    }
}
