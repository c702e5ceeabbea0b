using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ViewImapMrk.Tests
{
    static class MrkFile
    {
        // The CSV rows the records below export to: offsets 0x24, 0x48, 0x6C, names decoded up to
        // their NUL or all 23 bytes, flags 0x21 / 0x1E / 0x00, dates 86400, 1267952702 and 0.
        public static readonly string[] CsvRows = {
            "0,00000024,msg1,1,1970-01-02 00:00:00,100,1,0,0,0,0,1",
            "1,00000048,ABCDEFGHIJKLMNOPQRSTUVW,2,2010-03-07 09:05:02,4096,0,1,1,1,1,0",
            "2,0000006C,third,3,1970-01-01 00:00:00,7,0,0,0,0,0,0" };

        /// <summary>
        /// Writes a header (version 1, UIDVALIDITY 1234567, UIDNEXT 4, last write counter 7) and
        /// three records to a new file, cut to Length bytes when Length is given.
        /// </summary>
        public static string Write(int Length = -1)
        {
            MemoryStream Stream = new MemoryStream();
            BinaryWriter Writer = new BinaryWriter(Stream);
            foreach (uint Value in new uint[] { 1, 1234567, 4, 7, 0, 0, 0, 0, 0x0A0D })
                Writer.Write(Value);
            Record(Writer, "msg1", 0x21, 1, 100, 86400);
            Record(Writer, "ABCDEFGHIJKLMNOPQRSTUVW", 0x1E, 2, 4096, 1267952702);
            Record(Writer, "third", 0x00, 3, 7, 0);

            byte[] Bytes = Stream.ToArray();
            string FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mrk");
            using (FileStream File = new FileStream(FileName, FileMode.CreateNew))
                File.Write(Bytes, 0, Length < 0 ? Bytes.Length : Length);
            return FileName;
        }

        static void Record(BinaryWriter Writer, string Name, byte Flags, uint UID, uint Size, uint Date)
        {
            byte[] NameBytes = new byte[IMAPMrkMessage.MAX_IMAP_FILENAME];
            Encoding.ASCII.GetBytes(Name, 0, Name.Length, NameBytes, 0);
            Writer.Write(NameBytes);
            Writer.Write(Flags);
            Writer.Write(UID);
            Writer.Write(Size);
            Writer.Write(Date);
        }

        /// <summary>
        /// Runs the built ViewImapMrk.exe under mono as a user would; returns standard output and
        /// standard error.
        /// </summary>
        public static string[] Run(params string[] Arguments)
        {
            ProcessStartInfo Info = new ProcessStartInfo("mono");
            Info.Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViewImapMrk.exe") + "\"";
            foreach (string Argument in Arguments)
                Info.Arguments += " \"" + Argument + "\"";
            Info.UseShellExecute = false;
            Info.RedirectStandardOutput = true;
            Info.RedirectStandardError = true;
            using (Process Mono = Process.Start(Info))
            {
                string Error = string.Empty;
                Mono.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) { if (e.Data != null) Error += e.Data + "\n"; };
                Mono.BeginErrorReadLine();
                string Output = Mono.StandardOutput.ReadToEnd();
                Mono.WaitForExit();
                return new string[] { Output, Error };
            }
        }
    }
}
