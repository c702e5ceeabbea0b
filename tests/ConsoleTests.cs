/*
 * Runs the built program as a separate process through MrkFile.Run and checks exactly what it
 * writes. The tests cover each export option against MrkFile.CsvRows, the usage text, the version
 * text and one-line errors. Run returns standard output first and standard error second, with
 * error lines rejoined by \n.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace ViewImapMrk.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void ExportCsvWritesOneRowPerRecord()
        {
            string[] Result = MrkFile.Run("--export-csv", MrkFile.Write());
            // The export ends with an empty line after the last row's newline, and a successful
            // run writes nothing to standard error.
            Assert.Equal(string.Join("\n", MrkFile.CsvRows) + "\n\n", Result[0]);
            Assert.Equal(string.Empty, Result[1]);
        }

        [Fact]
        public void ExportTextSeparatesFieldsWithTabs()
        {
            string[] Result = MrkFile.Run("--export-text", MrkFile.Write());
            // The text export is the CSV export with tabs in place of commas; the plain replace
            // works because no sample field holds a comma.
            Assert.Equal(string.Join("\n", MrkFile.CsvRows).Replace(',', '\t') + "\n\n", Result[0]);
        }

        [Fact]
        public void ExportXmlWritesMessageElementsThenTheComment()
        {
            string FileName = MrkFile.Write();
            string Xml = MrkFile.Run("--export-xml", FileName)[0];

            Assert.StartsWith("<?xml version=\"1.0\"?><imap-mrk><message index=\"0\"", Xml);
            Assert.Equal(3, Regex.Matches(Xml, "<message ").Count);
            Assert.Contains("<message index=\"1\" offset=\"00000048\" name=\"ABCDEFGHIJKLMNOPQRSTUVW\" uid=\"2\"" +
                " date=\"2010-03-07 09:05:02\" size=\"4096\" flag-seen=\"0\" flag-answered=\"1\" flag-flagged=\"1\"" +
                " flag-deleted=\"1\" flag-draft=\"1\" flag-recent=\"0\" />", Xml);
            // The closing comment quotes the input path exactly as it was passed on the command
            // line.
            Assert.EndsWith("</imap-mrk><!--Generated from input file \"" + FileName + "\".-->\n", Xml);
        }

        [Theory]
        [InlineData("--help")]
        [InlineData("--export-csv")]
        [InlineData("--export-text", "a.mrk", "b.mrk")]
        public void HelpAndWrongArgumentCountsPrintUsage(params string[] Arguments)
        {
            string[] Result = MrkFile.Run(Arguments);
            Assert.Equal(string.Empty, Result[0]);
            Assert.StartsWith("Usage:\n\tViewImapMrk --help\n", Result[1]);
            Assert.Contains("\tViewImapMrk --export-xml  IMAP.mrk\n", Result[1]);
        }

        [Fact]
        public void VersionPrintsNameVersionAndCopyright()
        {
            Assert.Equal("ViewImapMrk 1.0.0\nCopyright (c) 2007-2011 Example Software Ltd.\n\n", MrkFile.Run("--version")[1]);
        }

        [Fact]
        public void ErrorsGoToStandardErrorWithTheProgramName()
        {
            Assert.Equal("ViewImapMrk: FATAL: unknown option \"--x\".\n", MrkFile.Run("--x")[1]);

            string Missing = MrkFile.Write() + ".missing";
            Assert.Matches("^ViewImapMrk: .*" + Regex.Escape(Missing), MrkFile.Run("--export-csv", Missing)[1]);

            // Cut in the middle of the second record: no partial output, only the error
            string[] Result = MrkFile.Run("--export-csv", MrkFile.Write(36 + 36 + 20));
            Assert.Equal(string.Empty, Result[0]);
            Assert.Matches("^ViewImapMrk: .+\n$", Result[1]);
        }
    }
}
