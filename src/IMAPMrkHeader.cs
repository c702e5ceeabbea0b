namespace ViewImapMrk
{
    using System;
    using System.IO;

    public class IMAPMrkHeader
    {
        public const UInt32 HeaderVersionMax = 1;
        /// <summary>
        /// Must equal the bytes the constructor consumes, since the caller advances its offset by
        /// this value rather than by the stream position.
        /// </summary>
        public const long HeaderLength = 36; // Length: 36 bytes (Nine UInt32)

        public UInt32 HeaderVersion;    // DWORD 0 IMAP Mrk file format version = 1
        public UInt32 UIDValidity;      // DWORD 1 Current UIDVALIDITY for the mailbox
        public UInt32 UIDNext;          // DWORD 2 UID of next message to appear in mailbox
        public UInt32 LastWriteCounter; // DWORD 3 Count of last message's location write counter
        public UInt32 Filler0;          // DWORD 4 Padding
        public UInt32 Filler1;          // DWORD 5 Padding
        public UInt32 Filler2;          // DWORD 6 Padding
        public UInt32 Filler3;          // DWORD 7 Padding
        public UInt32 CRLF;             // DWORD 8 Marks end of header

        /// <summary>
        /// Reads nine little-endian UInt32 values in field order from the current stream position.
        /// The caller must place the stream at the start of the file.
        /// </summary>
        public IMAPMrkHeader(BinaryReader ImapMrkStream)
        {
            this.HeaderVersion = ImapMrkStream.ReadUInt32();
            this.UIDValidity = ImapMrkStream.ReadUInt32();
            this.UIDNext = ImapMrkStream.ReadUInt32();
            this.LastWriteCounter = ImapMrkStream.ReadUInt32();
            this.Filler0 = ImapMrkStream.ReadUInt32();
            this.Filler1 = ImapMrkStream.ReadUInt32();
            this.Filler2 = ImapMrkStream.ReadUInt32();
            this.Filler3 = ImapMrkStream.ReadUInt32();
            this.CRLF = ImapMrkStream.ReadUInt32();
        }
    }
}
