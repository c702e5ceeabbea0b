namespace ViewImapMrk
{
    using System;
    using System.IO;
    using System.Text;

    public class IMAPMrkMessage
    {

        public const byte FLAG_SEEN     = 0x20;
        public const byte FLAG_ANSWERED = 0x10;
        public const byte FLAG_FLAGGED  = 0x08;
        public const byte FLAG_DELETED  = 0x04;
        public const byte FLAG_DRAFT    = 0x02;
        public const byte FLAG_RECENT   = 0x01;

        public const Int32 MAX_IMAP_FILENAME = 23;

        /// <summary>
        /// 23 name bytes, 1 flag byte and three UInt32 values make 23 + 1 + 12 = 36. This must
        /// match the bytes the constructor reads.
        /// </summary>
        public const Int32 IMAP_RECORD_SIZE = 36;

        // Start point within the Mrk for this record
        public readonly Int64 Offset;

        // Filename: NUL terminated max characters, exluding NUL terminator
        Byte[] _Filename;
        String _FilenameSanitized;

        // Message flags: Seen, Answered, Flagged, Deleted, Draft, Recent
        Byte _Flags;
        // UID: IMAP message UID
        public readonly UInt32 UID;
        // Size: Size of message in bytes
        public readonly UInt32 Size;

        // Date: Number of seconds since epoch 
        UInt32 _Date;

        /// <summary>
        /// Reads a Message record from the IMAP.mrk file at the current stream position
        /// </summary>
        /// 
        /// <param name="Offset">Offset into IMAP.mrk where Message is located</param>
        /// <param name="ImapMrkStream">The IMAP.mrk file stream</param>
        /// 
        public IMAPMrkMessage(Int64 Offset, BinaryReader ImapMrkStream)
        {
            this.Offset = Offset; 

            // Always consumes all 23 bytes, whatever the name length, so the following fields stay
            // aligned.
            this._Filename = ImapMrkStream.ReadBytes(MAX_IMAP_FILENAME);
            // An empty string marks the name as not yet decoded. The Name getter fills it on first
            // use.
            this._FilenameSanitized = String.Empty;

            this._Flags = ImapMrkStream.ReadByte();
            this.UID = ImapMrkStream.ReadUInt32();
            this.Size = ImapMrkStream.ReadUInt32();
            this._Date = ImapMrkStream.ReadUInt32();
        }

        /// <summary>
        /// Filename: IMAP Message file name
        /// </summary>
        public String Name
        {
            get
            {
                // A name that decodes to empty is decoded again on every call. The result is the
                // same each time.
                if (0 == this._FilenameSanitized.Length)
                {
                    // Encoding.Default is the machine's ANSI code page, so non-ASCII bytes may
                    // decode differently on other systems.
                    String TemporaryFilename = Encoding.Default.GetString(this._Filename);
                    int NulTerminator = TemporaryFilename.IndexOf('\0');
                    // With no NUL, all 23 bytes form the name.
                    if (NulTerminator < 0)
                        NulTerminator = TemporaryFilename.Length;
                    this._FilenameSanitized = TemporaryFilename.Substring(0, NulTerminator);
                }

                return this._FilenameSanitized;
            }
        }

        /// <summary>
        /// Seen flag for message
        /// </summary>
        public Boolean FlagSeen
        {
            get
            {
                return this.Flag(FLAG_SEEN);
            }
        }

        /// <summary>
        /// Answered flag for this message
        /// </summary>
        public Boolean FlagAnswered
        {
            get
            {
                return this.Flag(FLAG_ANSWERED);
            }
        }

        /// <summary>
        /// Flagged flag
        /// </summary>
        public Boolean FlagFlagged
        {
            get
            {
                return this.Flag(FLAG_FLAGGED);
            }
        }

        /// <summary>
        /// Is this message marked for deletion
        /// </summary>
        public Boolean FlagDeleted
        {
            get
            {
                return this.Flag(FLAG_DELETED);
            }
        }

        /// <summary>
        /// Is the message in draft status
        /// </summary>
        public Boolean FlagDraft
        {
            get
            {
                return this.Flag(FLAG_DRAFT);
            }
        }

        /// <summary>
        /// Is the message recent
        /// </summary>
        public Boolean FlagRecent
        {
            get
            {
                return this.Flag(FLAG_RECENT);
            }
        }

        private Boolean Flag(Byte flag)
        {
            // True when any bit of the mask is set in the flag byte. For example, flags 0x21
            // report Seen and Recent.
            return !(0x00 == (this._Flags & flag));
        }

        /// <summary>
        /// Dovecot IMAP message INTERNALDATE
        /// </summary>
        public DateTime Date
        {
            get
            {
                // The result has DateTimeKind.Unspecified and no time zone applied. A stored value
                // of 86400 gives 1970-01-02 00:00:00.
                return new DateTime(1970, 1, 1).AddSeconds(this._Date);
            }
        }
    }

}
