/*
 * Tests drive ExcelGeneratorSaveDialog through ProcessDialogResult rather than showing it, so no
 * window opens, then read back the file it wrote. Each test builds its table and a temporary file
 * name through DialogFor and deletes what it writes. The tests check CSV quoting, SpreadsheetML
 * cell types under a non-invariant culture, cancel and unknown-ending handling, and that events
 * raised by the private inner SaveFileDialog or by a disposing Container reach handlers on the
 * wrapper with the wrapper as sender.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ExcelGeneratorSaveDialogControl;
using Xunit;

namespace ExcelGeneratorSaveDialogTests
{
    public class ExcelGeneratorSaveDialogTests
    {
        /// <summary>
        /// Serves as both the default namespace and the ss prefix, so elements and attributes are
        /// both looked up under it.
        /// </summary>
        private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

        private static ExcelGeneratorSaveDialog DialogFor(string extension)
        {
            // The rows cover a comma, a double quote with a line feed, DBNull in a numeric column,
            // and XML markup characters.
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Price", typeof(double));
            table.Rows.Add("Tea, green", 1.5);
            table.Rows.Add("Say \"hi\"\nnow", DBNull.Value);
            table.Rows.Add("<a&b>", 2.0);
            ExcelGeneratorSaveDialog dialog = new ExcelGeneratorSaveDialog();
            dialog.ExportDataTable = table;
            // A GUID keeps names from colliding, and the extension picks the output format.
            dialog.FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + extension);
            return dialog;
        }

        [Fact]
        public void OkWithCsvNameWritesQuotedCsv()
        {
            ExcelGeneratorSaveDialog dialog = DialogFor("csv");
            dialog.ProcessDialogResult(DialogResult.OK);

            string nl = Environment.NewLine;
            // Tracing it: "Tea, green" is quoted for its comma, the quotes around hi are doubled,
            // the DBNull price becomes an empty field after the comma, and 2.0 prints as 2. The
            // embedded line feed stays raw, while each row ends with Environment.NewLine from
            // WriteLine.
            Assert.Equal("Name,Price" + nl + "\"Tea, green\",1.5" + nl + "\"Say \"\"hi\"\"\nnow\"," + nl + "<a&b>,2" + nl,
                File.ReadAllText(dialog.FileName));
            File.Delete(dialog.FileName);

            // The ending is matched without regard to case.
            string upper = Path.ChangeExtension(dialog.FileName, "CSV");
            dialog.FileName = upper;
            dialog.ProcessDialogResult(DialogResult.OK);
            Assert.StartsWith("Name,Price" + nl, File.ReadAllText(upper));
            File.Delete(upper);
        }

        [Fact]
        public void OkWithXlsNameWritesSpreadsheetMLInInvariantCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so the "Number:1.5" expectation proves invariant
            // formatting.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            ExcelGeneratorSaveDialog dialog = DialogFor("xls");
            try
            {
                dialog.ProcessDialogResult(DialogResult.OK);
            }
            finally
            {
                // Restored in finally so a failure does not leak the culture to other tests on
                // this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            XDocument document = XDocument.Load(dialog.FileName);
            File.Delete(dialog.FileName);
            XElement sheet = document.Root.Element(Ss + "Worksheet");
            Assert.Equal("Sheet1", (string)sheet.Attribute(Ss + "Name"));
            // Each row becomes "Type:text" strings, with "" for a Cell that has no Data, as
            // written for DBNull. XDocument.Load only succeeds, and c.Value only yields "<a&b>",
            // if the markup was escaped.
            string[][] rows = sheet.Element(Ss + "Table").Elements(Ss + "Row")
                .Select(r => r.Elements(Ss + "Cell").Select(c => c.Element(Ss + "Data") == null
                    ? "" : c.Element(Ss + "Data").Attribute(Ss + "Type").Value + ":" + c.Value).ToArray())
                .ToArray();
            Assert.Equal(new[] {
                new[] { "String:Name", "String:Price" },
                new[] { "String:Tea, green", "Number:1.5" },
                new[] { "String:Say \"hi\"\nnow", "" },
                new[] { "String:<a&b>", "Number:2" } }, rows);
        }

        [Fact]
        public void CancelWritesNothingAndUnknownEndingThrows()
        {
            ExcelGeneratorSaveDialog dialog = DialogFor("csv");
            dialog.ProcessDialogResult(DialogResult.Cancel);
            Assert.False(File.Exists(dialog.FileName));

            dialog.FileName = Path.ChangeExtension(dialog.FileName, "txt");
            // The existing content must survive the throw, showing the ending is rejected before
            // the file is overwritten.
            File.WriteAllText(dialog.FileName, "kept");
            Assert.Throws<ArgumentException>(() => dialog.ProcessDialogResult(DialogResult.OK));
            Assert.Equal("kept", File.ReadAllText(dialog.FileName));
            File.Delete(dialog.FileName);
        }

        [Fact]
        public void InnerDialogFileOkAndHelpRequestReachTheControlsHandlers()
        {
            ExcelGeneratorSaveDialog dialog = new ExcelGeneratorSaveDialog();
            object fileOkSender = null, helpSender = null;
            dialog.FileOk += (sender, e) => { fileOkSender = sender; e.Cancel = true; };
            dialog.HelpRequest += (sender, e) => helpSender = sender;
            // The field is private, and OnFileOk and OnHelpRequest are protected, so reflection
            // raises the inner dialog's events without showing it.
            object inner = typeof(ExcelGeneratorSaveDialog)
                .GetField("saveFileDialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);

            CancelEventArgs args = new CancelEventArgs();
            inner.GetType().GetMethod("OnFileOk", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(inner, new object[] { args });
            inner.GetType().GetMethod("OnHelpRequest", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(inner, new object[] { EventArgs.Empty });

            // The wrapper is the sender, and the Cancel set by its handler flows back into the
            // inner dialog's arguments.
            Assert.Same(dialog, fileOkSender);
            Assert.True(args.Cancel);
            Assert.Same(dialog, helpSender);
        }

        [Fact]
        public void DisposedHandlerRunsWhenTheContainerIsDisposed()
        {
            Container container = new Container();
            // Passing the container registers the dialog with it, so disposing the container
            // disposes the dialog and raises Disposed.
            ExcelGeneratorSaveDialog dialog = new ExcelGeneratorSaveDialog(container);
            object disposedSender = null;
            dialog.Disposed += (sender, e) => disposedSender = sender;

            container.Dispose();

            Assert.Same(dialog, disposedSender);
        }
    }
}
