/*
 * Opens the mark file read-only, reads the fixed 36-byte header, then reads 36-byte message
 * records back to back until the file's length is reached, keeping them in file order.
 */
namespace ViewImapMrk
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    public class IMAPMrk
    {
        public readonly FileInfo Info;
        public readonly IMAPMrkHeader Header;
        public readonly List<IMAPMrkMessage> Messages;
        public readonly long Length;

        public IMAPMrk(String FileName)
        {
            this.Info = new FileInfo(FileName);

            using (BinaryReader ImapMrkStream = new BinaryReader(File.Open(this.Info.FullName, FileMode.Open, FileAccess.Read)))
            {
                long Offset = 0;

                this.Length = ImapMrkStream.BaseStream.Length;

                this.Header = new IMAPMrkHeader(ImapMrkStream);
                Offset += IMAPMrkHeader.HeaderLength;

                this.Messages = new List<IMAPMrkMessage>();
                // Offset is kept by arithmetic, not from the stream position, so it stays correct
                // only because each record read consumes exactly IMAP_RECORD_SIZE bytes
                // (23+1+4+4+4).
                while (Offset < this.Length)
                {
                    this.Messages.Add(new IMAPMrkMessage(Offset, ImapMrkStream));
                    Offset += IMAPMrkMessage.IMAP_RECORD_SIZE;
                }
            };
        }
    }
}
