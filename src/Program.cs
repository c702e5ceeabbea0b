/*
 * Reads the input file through IMAPMrk and either opens the MainForm window (no arguments) or runs
 * one command-line option. The export options write each message's index, offset, name, UID, date,
 * size and six flags as XML, CSV or tab-separated text. ConsoleMode decides whether errors go to
 * standard error or to a message box, so Main sets it before dispatching any option.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows.Forms;

namespace ViewImapMrk
{
    /// <summary>
    /// Selects the output layout in Export: TextXml builds an XML document, and the other two share
    /// one text path that differs only in its field separator.
    /// </summary>
    enum ExportFormat
    {
        TextPlain,
        TextCsv,
        TextXml
    }

    sealed class Program
    {
        /// <summary>
        /// Read by MessageBoxError; it stays false in window mode, so errors show as dialogs.
        /// </summary>
        static bool ConsoleMode = false;
        public static string ApplicationName = "ViewImapMrk";
        public static string ApplicationFullName
        {
            // Joins the name with the assembly's product version, used as the dialog caption and
            // the --version line.
            get { return ApplicationName + " " + Application.ProductVersion; }
        }

        [DllImport("Kernel32.dll")]
        static extern bool FreeConsole();

        [STAThread]
        static void Main(String[] args)
        {
            try
            {
                // With no arguments the program runs as a window and first detaches from any
                // console through the Kernel32 FreeConsole call.
                if (0 == args.Length)
                {
                    FreeConsole();

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm());
                }
                else
                {
                    // Set before the switch so that any exception from an option, including an
                    // unknown one, is written to standard error instead of a dialog.
                    ConsoleMode = true;

                    switch (args[0])
                    {
                        case "--version":
                            PrintVersion();
                            break;
                        case "-?":
                        case "--help":
                            PrintHelp();
                            break;
                        case "--export-csv":
                            // Each export option needs exactly one further argument, the input
                            // path; any other count prints usage instead.
                            if (2 != args.Length)
                                PrintHelp();
                            else
                                Export(args[1], String.Empty, ExportFormat.TextCsv);
                            break;
                        case "--export-text":
                            if (2 != args.Length)
                                PrintHelp();
                            else
                                Export(args[1], String.Empty, ExportFormat.TextPlain);
                            break;
                        case "--export-xml":
                            if (2 != args.Length)
                                PrintHelp();
                            else
                                Export(args[1], String.Empty, ExportFormat.TextXml);
                            break;
                        default:
                            // This throws, so control goes straight to the catch below.
                            PrintUnknownOption(args[0]);
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the form, from parsing or from export all end here, reduced to
                // their message text.
                MessageBoxError(exc.Message);
            }
        }

        public static void MessageBoxError(string ErrorMessage)
        {
            if (ConsoleMode)
                Console.Error.WriteLine("{0}: {1}", ApplicationName, ErrorMessage);
            else
                MessageBox.Show(
                    ErrorMessage,
                    ApplicationFullName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
        }

        /// <summary>
        /// An empty OutputFile sends the result to standard output, which is what every call in
        /// Main does; otherwise the result is written to that path.
        /// </summary>
        public static void Export(string InputFile, string OutputFile, ExportFormat Xf)
        {
            IMAPMrk imm = new IMAPMrk(InputFile);

            if (ExportFormat.TextXml == Xf)
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = true;
                // An XmlDeclaration node created with empty version arguments.
                doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty));

                XmlElement rootEl = doc.CreateElement(string.Empty, "imap-mrk", string.Empty);
                doc.AppendChild(rootEl);
                // The comment is a sibling placed after the root element, at document level.
                doc.AppendChild(doc.CreateComment(string.Format("Generated from input file \"{0}\".", imm.Info.FullName)));

                for (int i = 0; i < imm.Messages.Count; ++i)
                {
                    IMAPMrkMessage imm_msg = imm.Messages[i];

                    XmlElement msgEl = doc.CreateElement("message");
                    msgEl.SetAttribute("index", i.ToString());
                    // Offsets are eight uppercase hex digits, so 6699 (0x1A2B) becomes "00001A2B".
                    msgEl.SetAttribute("offset", string.Format("{0:X08}", imm_msg.Offset));
                    msgEl.SetAttribute("name", imm_msg.Name);
                    msgEl.SetAttribute("uid", imm_msg.UID.ToString());
                    msgEl.SetAttribute("date", IsoDt(imm_msg.Date));
                    msgEl.SetAttribute("size", imm_msg.Size.ToString());
                    msgEl.SetAttribute("flag-seen", imm_msg.FlagSeen ? "1" : "0");
                    msgEl.SetAttribute("flag-answered", imm_msg.FlagAnswered ? "1" : "0");
                    msgEl.SetAttribute("flag-flagged", imm_msg.FlagFlagged ? "1" : "0");
                    msgEl.SetAttribute("flag-deleted", imm_msg.FlagDeleted ? "1" : "0");
                    msgEl.SetAttribute("flag-draft", imm_msg.FlagDraft ? "1" : "0");
                    msgEl.SetAttribute("flag-recent", imm_msg.FlagRecent ? "1" : "0");

                    rootEl.AppendChild(msgEl);
                }

                // Compared by value, since == on strings checks content.
                if (string.Empty == OutputFile)
                    Console.WriteLine(doc.OuterXml);
                else
                    doc.Save(OutputFile);
            }
            else
            { // Text
                StringBuilder output = new StringBuilder(1024 * 64);

                // CSV uses a comma and plain text a tab; the field values are written without
                // quoting.
                char separator = ExportFormat.TextCsv == Xf ? ',' : '\t';

                for (int i = 0; i < imm.Messages.Count; ++i)
                {
                    IMAPMrkMessage imm_msg = imm.Messages[i];

                    // Each message becomes one line of twelve fields in the same order as the XML
                    // attributes, with flags written as 1 or 0.
                    output.AppendFormat("{0}{1}", i, separator);
                    output.AppendFormat("{0:X08}{1}", imm_msg.Offset, separator);
                    output.AppendFormat("{0}{1}", imm_msg.Name, separator);
                    output.AppendFormat("{0}{1}", imm_msg.UID, separator);
                    output.AppendFormat("{0}{1}", IsoDt(imm_msg.Date), separator);
                    output.AppendFormat("{0}{1}", imm_msg.Size, separator);
                    output.AppendFormat("{0}{1}", imm_msg.FlagSeen ? 1 : 0, separator);
                    output.AppendFormat("{0}{1}", imm_msg.FlagAnswered ? 1 : 0, separator);
                    output.AppendFormat("{0}{1}", imm_msg.FlagFlagged ? 1 : 0, separator);
                    output.AppendFormat("{0}{1}", imm_msg.FlagDeleted ? 1 : 0, separator);
                    output.AppendFormat("{0}{1}", imm_msg.FlagDraft ? 1 : 0, separator);
                    // The last field has no separator after it, so a row holds eleven separators.
                    output.AppendFormat("{0}", imm_msg.FlagRecent ? 1 : 0);
                    output.AppendLine();
                }

                if (string.Empty == OutputFile)
                    Console.WriteLine(output.ToString());
                else
                {
                    StreamWriter sw = new StreamWriter(OutputFile);
                    sw.Write(output.ToString());
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Usage goes to standard error, the same stream as the version text and the errors.
        /// </summary>
        private static void PrintHelp()
        {
            Console.Error.WriteLine("Usage:");
            Console.Error.WriteLine("\t{0} --help", ApplicationName);
            Console.Error.WriteLine("\t{0} --version", ApplicationName);

            Console.Error.WriteLine();

            Console.Error.WriteLine("\t{0} --export-csv  IMAP.mrk", ApplicationName);
            Console.Error.WriteLine("\t{0} --export-text IMAP.mrk", ApplicationName);
            Console.Error.WriteLine("\t{0} --export-xml  IMAP.mrk", ApplicationName);

            Console.Error.WriteLine();
        }

        private static void PrintUnknownOption(string OptionName)
        {
            // Nothing is printed here; the message reaches the user through the catch in Main.
            throw new ArgumentException(
                string.Format("FATAL: unknown option \"{0}\".", OptionName));
        }

        private static void PrintVersion()
        {
            Console.Error.WriteLine(ApplicationFullName);
            Console.Error.WriteLine("Copyright (c) 2007-2011 Example Software Ltd.");
            Console.Error.WriteLine();
        }

        /// <summary>
        /// Month, day, hour, minute and second are zero-padded to two digits while the year is
        /// printed unpadded, so month 3, day 7 and hour 5 appear as "03", "07" and "05" in a
        /// "year-month-day hour:minute:second" string.
        /// </summary>
        public static string IsoDt(DateTime dt)
        {
            return string.Format("{0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }
    }
}
