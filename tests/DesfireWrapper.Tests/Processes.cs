using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.sylavel.DesfireWrapper.Tests
{
    static class Processes
    {
        public static Process Start(string exe)
        {
            return Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
        }

        public static void End(Process process)
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(10000);
        }
    }

    // Plays Chrome's part: cardreader.exe on pipes, each message a 4-byte little-endian length and UTF-8 JSON
    sealed class Chrome : IDisposable
    {
        private readonly Process program;
        private readonly BlockingCollection<JObject> messages = new BlockingCollection<JObject>();

        public Chrome()
        {
            // Under Mono the form's start dies now and then, when a process ends while it lists them or X
            // refuses the display: such a start is tried again
            for (int tries = 0; (program = Processes.Start("cardreader.exe")).WaitForExit(2000) && tries < 3; tries++) { }
            new Thread(() =>
            {
                Stream output = program.StandardOutput.BaseStream;
                byte[] header;
                while ((header = Read(output, 4)) != null)
                    messages.Add(JObject.Parse(Encoding.UTF8.GetString(Read(output, BitConverter.ToInt32(header, 0)))));
            }) { IsBackground = true }.Start();
        }

        // Writes the messages to the program's stdin at once, in one write
        public void Send(params JObject[] commands)
        {
            byte[] bytes = commands.SelectMany(command =>
            {
                byte[] json = Encoding.UTF8.GetBytes(command.ToString(Formatting.None));
                return BitConverter.GetBytes(json.Length).Concat(json);
            }).ToArray();
            Stream input = program.StandardInput.BaseStream;
            input.Write(bytes, 0, bytes.Length);
            input.Flush();
        }

        public static JObject SaveCommand(string cid)
        {
            return new JObject { ["command"] = "savetocardreader", ["cid"] = cid };
        }

        // One savetocardreader and its answer, which must be the only one
        public string Save(string cid)
        {
            Send(SaveCommand(cid));
            string answer = Next("cardreaderresponse");
            Thread.Sleep(1000);
            Assert.DoesNotContain(messages, message => (string)message["method"] == "cardreaderresponse");
            while (messages.TryTake(out _)) { }
            return answer;
        }

        // Whether X has the program's window, looked for with xdotool
        public static bool WindowShown(string title)
        {
            for (int tries = 0; tries < 20; tries++, Thread.Sleep(1000))
            {
                var search = Process.Start(new ProcessStartInfo("xdotool", "search --name \"" + title + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                search.WaitForExit();
                if (search.ExitCode == 0)
                    return true;
            }
            return false;
        }

        // Saves once the program has seen the card come
        public string SaveToCard(string cid)
        {
            string answer;
            for (int tries = 0; (answer = Save(cid)) == "removed" && tries < 15; tries++) { }
            return answer;
        }

        public string Next(string method)
        {
            while (messages.TryTake(out JObject message, 20000))
                if ((string)message["method"] == method)
                    return (string)message["value"];
            throw new TimeoutException("no " + method);
        }

        private static byte[] Read(Stream stream, int length)
        {
            var bytes = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = stream.Read(bytes, read, length - read)) == 0)
                    return null;
            return bytes;
        }

        public void Dispose()
        {
            Processes.End(program);
        }
    }

    // The stand-in DESFire card from stubs/, blank, put into the reader
    sealed class VirtualCard : IDisposable
    {
        public const string UID = "04521A6A3C5E80";

        private readonly Process card = Processes.Start("VirtualDesfireCard.exe");

        public VirtualCard()
        {
            Assert.Equal("card in", Line());
        }

        public void TakeOutOrPutBack()
        {
            card.StandardInput.WriteLine();
            Assert.StartsWith("card ", Line());
        }

        private string Line()
        {
            var line = card.StandardOutput.ReadLineAsync();
            Assert.True(line.Wait(20000), "the stand-in card does not answer");
            return line.Result;
        }

        // Out of the reader, and time for the reader to see it gone
        public void Dispose()
        {
            Processes.End(card);
            Thread.Sleep(1000);
        }
    }
}
