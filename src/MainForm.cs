/*
 * Builds a Windows Forms viewer for one IMAP.mrk file at a time. The constructor lays out a
 * twelve-column details list, a status label and a File menu. Open hands the chosen path to
 * OpenFile, which parses it with IMAPMrk, fills one row per message and writes the header fields
 * to the status label. OpenFile stores the file's full path only after loading succeeds, and each
 * export item later passes that path and an ExportFormat to Program.Export. Errors from loading or
 * exporting are caught and shown through Program.MessageBoxError instead of propagating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewImapMrk
{
    /// <summary>
    /// The viewer window: lists the message records of an IMAP.mrk file, shows its header in the
    /// status bar and exports the open file through Program.Export.
    /// </summary>
    class MainForm : Form
    {
        // Full path of the open IMAP.mrk file, handed to Program.Export
        string OpenFileName;

        ListView MessageList;
        ToolStripStatusLabel HeaderLabel;

        public MainForm()
        {
            this.Text = Program.ApplicationFullName;
            this.ClientSize = new Size(980, 500);

            this.MessageList = new ListView();
            this.MessageList.Dock = DockStyle.Fill;
            this.MessageList.View = View.Details;
            this.MessageList.FullRowSelect = true;
            // Columns and Widths are paired by index in the loop below, so both arrays must keep
            // the same length and order; a new column needs a width at the same position.
            string[] Columns = { "Index", "Offset", "Name", "UID", "Date", "Size",
                "Seen", "Answered", "Flagged", "Deleted", "Draft", "Recent" };
            // Wide enough for the longest value: 23 name characters, a full date, ten-digit numbers
            int[] Widths = { 50, 75, 180, 85, 135, 85, 50, 70, 60, 60, 50, 60 };
            for (int c = 0; c < Columns.Length; ++c)
                this.MessageList.Columns.Add(Columns[c], Widths[c]);

            StatusStrip Status = new StatusStrip();
            this.HeaderLabel = new ToolStripStatusLabel();
            Status.Items.Add(this.HeaderLabel);

            ToolStripMenuItem FileMenu = new ToolStripMenuItem("&File");
            FileMenu.DropDownItems.Add("&Open...", null, this.OpenMenuItem_Click);
            FileMenu.DropDownItems.Add(new ToolStripSeparator());
            // Each export item binds its format to the extension that the save dialog uses as its
            // default and in its filter.
            FileMenu.DropDownItems.Add("Export as &CSV...", null, delegate { this.ExportAs(ExportFormat.TextCsv, "csv"); });
            FileMenu.DropDownItems.Add("Export as &text...", null, delegate { this.ExportAs(ExportFormat.TextPlain, "txt"); });
            FileMenu.DropDownItems.Add("Export as &XML...", null, delegate { this.ExportAs(ExportFormat.TextXml, "xml"); });
            FileMenu.DropDownItems.Add(new ToolStripSeparator());
            FileMenu.DropDownItems.Add("E&xit", null, delegate { this.Close(); });

            MenuStrip Menu = new MenuStrip();
            Menu.Items.Add(FileMenu);
            this.MainMenuStrip = Menu;

            // The filled list is added first so it takes the space the menu and status bar leave.
            this.Controls.Add(this.MessageList);
            this.Controls.Add(Status);
            this.Controls.Add(Menu);
        }

        private void OpenMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.Filter = "IMAP.mrk files (*.mrk)|*.mrk|All files (*.*)|*.*";
            // Cancelling the dialog leaves the current list and open file untouched.
            if (DialogResult.OK == Dialog.ShowDialog(this))
                this.OpenFile(Dialog.FileName);
        }

        /// <summary>
        /// Loads the file and shows one row per message, formatted as the exports format it.
        /// </summary>
        public void OpenFile(string FileName)
        {
            try
            {
                // The file is parsed before the list is cleared, so a file that fails to parse
                // throws here and the previous file's rows stay visible.
                IMAPMrk imm = new IMAPMrk(FileName);

                this.MessageList.BeginUpdate();
                this.MessageList.Items.Clear();
                for (int i = 0; i < imm.Messages.Count; ++i)
                {
                    IMAPMrkMessage imm_msg = imm.Messages[i];

                    // Offsets print as eight uppercase hex digits, so 0x48 shows as 00000048, and
                    // each flag shows as 1 or 0.
                    this.MessageList.Items.Add(new ListViewItem(new string[] {
                        i.ToString(),
                        string.Format("{0:X08}", imm_msg.Offset),
                        imm_msg.Name,
                        imm_msg.UID.ToString(),
                        Program.IsoDt(imm_msg.Date),
                        imm_msg.Size.ToString(),
                        imm_msg.FlagSeen ? "1" : "0",
                        imm_msg.FlagAnswered ? "1" : "0",
                        imm_msg.FlagFlagged ? "1" : "0",
                        imm_msg.FlagDeleted ? "1" : "0",
                        imm_msg.FlagDraft ? "1" : "0",
                        imm_msg.FlagRecent ? "1" : "0" }));
                }
                this.MessageList.EndUpdate();

                this.HeaderLabel.Text = string.Format(
                    "Version {0}, UIDVALIDITY {1}, UIDNEXT {2}, last write counter {3}, {4} messages",
                    imm.Header.HeaderVersion, imm.Header.UIDValidity, imm.Header.UIDNext,
                    imm.Header.LastWriteCounter, imm.Messages.Count);
                // Set last, only when every step above succeeded, so a failed open keeps the
                // previously loaded path for export.
                this.OpenFileName = imm.Info.FullName;
            }
            catch (Exception exc)
            {
                // Only the message text is shown and nothing is rethrown, so callers of OpenFile
                // cannot tell failure from success.
                Program.MessageBoxError(exc.Message);
            }
        }

        private void ExportAs(ExportFormat Xf, string Extension)
        {
            SaveFileDialog Dialog = new SaveFileDialog();
            Dialog.DefaultExt = Extension;
            // For csv this gives the filter "csv files (*.csv)|*.csv|All files (*.*)|*.*", and
            // DefaultExt adds .csv when the user types a name without an extension.
            Dialog.Filter = string.Format("{0} files (*.{0})|*.{0}|All files (*.*)|*.*", Extension);
            if (DialogResult.OK == Dialog.ShowDialog(this))
                this.ExportFile(Dialog.FileName, Xf);
        }

        /// <summary>
        /// Writes the open file's messages to OutputFile in the chosen format.
        /// </summary>
        public void ExportFile(string OutputFile, ExportFormat Xf)
        {
            try
            {
                // Passes the path stored by the last successful OpenFile; errors are reported the
                // same way as in OpenFile.
                Program.Export(this.OpenFileName, OutputFile, Xf);
            }
            catch (Exception exc)
            {
                Program.MessageBoxError(exc.Message);
            }
        }
    }
}
