/*
 * Drives MainForm directly without showing it. Opening a sample file must yield the same rows as
 * the CSV export and the expected header line. Each GUI export must match the console export of
 * the same file, apart from a final newline.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ViewImapMrk.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void OpenFillsOneRowPerRecordAndTheHeaderLine()
        {
            using (MainForm Form = new MainForm())
            {
                Form.OpenFile(MrkFile.Write());

                // The list and status strip are private fields, so the test finds them among the
                // form's controls, and Single requires each to appear exactly once.
                ListView List = Form.Controls.OfType<ListView>().Single();
                Assert.Equal(MrkFile.CsvRows,
                    List.Items.Cast<ListViewItem>().Select(Row => string.Join(",",
                        Row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(Cell => Cell.Text))));
                Assert.Equal("Version 1, UIDVALIDITY 1234567, UIDNEXT 4, last write counter 7, 3 messages",
                    Form.Controls.OfType<StatusStrip>().Single().Items[0].Text);
            }
        }

        [Fact]
        public void ExportWritesWhatTheConsoleExportPrints()
        {
            string FileName = MrkFile.Write();
            using (MainForm Form = new MainForm())
            {
                Form.OpenFile(FileName);
                foreach (ExportFormat Xf in new ExportFormat[] { ExportFormat.TextCsv, ExportFormat.TextPlain, ExportFormat.TextXml })
                {
                    string OutputFile = FileName + "." + Xf;
                    Form.ExportFile(OutputFile, Xf);

                    string Option = ExportFormat.TextCsv == Xf ? "--export-csv" : ExportFormat.TextPlain == Xf ? "--export-text" : "--export-xml";
                    // The file written by ExportFile lacks the console output's extra final
                    // newline, so one is appended before comparing.
                    Assert.Equal(MrkFile.Run(Option, FileName)[0], File.ReadAllText(OutputFile) + "\n");
                }
            }
        }
    }
}
