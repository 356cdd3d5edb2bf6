/*
 * Runs a console demo of the Bravorio.Utilities helpers and then opens a form with its controls.
 * Main prints what IntegerValues, BarcodeReader, CsvWriter, ConvertHelper and API_Error give for
 * fixed sample input. It then calls CreateForm to lay out the controls, and the optional first
 * argument sets when the form closes itself.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bravorio.Utilities.ByteConverter;
using Bravorio.Utilities.Controls;
using Bravorio.Utilities.Csv;
using Bravorio.Utilities.RemotePC;

namespace Bravorio.Utilities.Example
{
    /// <summary>
    /// Prints what the library's helpers give for sample input, then shows its controls on one form.
    /// A number as argument closes the form after that many seconds.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Console.WriteLine("IntegerValues.Parse(\"1-4;3;9-7;0\") = " + string.Join(",", IntegerValues.Parse("1-4;3;9-7;0")));
            var values = new IntegerValues { Values = "3-1;2;0" };
            Console.WriteLine("without zero and duplicates, sorted = " + string.Join(",", values.GetSortedValues()) + ", as letters = " + new string(values.GetValuesAsChar()));

            // A scanner types the start tag, the code and the end tag (3, Shift) as keys.
            var reader = new BarcodeReader.BarcodeReader();
            var keys = new[] { Keys.A, Keys.B, Keys.D1, Keys.D3, Keys.ShiftKey };
            // The reader gets its own start tag first, then the sample keys. A line is printed
            // only when CheckBarcodeKey reports a finished barcode.
            foreach (int key in reader.StartTag.Concat(keys.Select(x => (int)x)))
            {
                if (reader.CheckBarcodeKey(key))
                {
                    Console.WriteLine("BarcodeReader read \"" + reader.BarcodeString + "\"");
                }
            }

            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Value", typeof(int));
            table.Rows.Add("plain", 1);
            // This value contains a semicolon, so the output shows how CsvWriter writes a field
            // that holds that character.
            table.Rows.Add("with;separator", 2);
            string file = Path.Combine(Path.GetTempPath(), "utilities-example.csv");
            CsvWriter.DataTableToCsv(table, false, file, CsvSettings.sDefault);
            Console.WriteLine("CsvWriter wrote:" + Environment.NewLine + File.ReadAllText(file).TrimEnd());
            // The temporary file is deleted once its text has been printed.
            File.Delete(file);

            // The Motorola bytes are printed, then turned back into a number, so the round trip
            // for 1.5f can be checked.
            var motorola = ConvertHelper.FloatToMotorola(1.5f);
            Console.WriteLine("ConvertHelper: 12 34 -> 0x{0:X4}, FF FF FF FE -> {1}, 1.5f -> {2} -> {3}",
                ConvertHelper.ToUshort(new byte[] { 0x12, 0x34 }, 0), ConvertHelper.ToInt(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, 0),
                BitConverter.ToString(motorola), ConvertHelper.MotorolaToDouble(motorola, 0));
            Console.WriteLine("API_Error 2: " + API_Error.GetAPIErrorMessageDescription(2) + "; 100000: " + API_Error.GetAPIErrorMessageDescription(100000));

            // A first argument that is not an integer makes int.Parse throw. With no argument the
            // value is 0, and the form stays open.
            Application.Run(CreateForm(args.Length > 0 ? int.Parse(args[0]) : 0));
        }

        private static Form CreateForm(int seconds)
        {
            var panel = new MyTableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Four rows with fixed pixel heights, one for each control added below, in the same
            // order.
            foreach (float height in new[] { 70f, 60f, 30f, 30f })
            {
                panel.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            }
            panel.Controls.Add(new AutoSizeableLabelControl { BackColor = Color.DimGray, Size = new Size(360, 60) });
            panel.Controls.Add(new NewAutoSizeableLabelControl { Text = "NewAutoSizeableLabelControl", Dock = DockStyle.Fill });
            var editor = new IntegerValuesEditor { Text = "1-10;12;20", Dock = DockStyle.Fill };
            panel.Controls.Add(editor);
            // The text is built once, so later edits in the editor don't change this label.
            panel.Controls.Add(new Label { Text = "IntegerValuesEditor values: " + string.Join(",", editor.IntegerValues.GetValues()), Dock = DockStyle.Fill });
            var form = new Form { Text = "Bravorio.Utilities example", ClientSize = new Size(520, 210) };
            form.Controls.Add(panel);
            if (seconds > 0)
            {
                // Interval is in milliseconds, so 5 seconds gives 5000. Tick runs on the UI thread
                // and closes the form, which ends Application.Run.
                var timer = new Timer { Interval = seconds * 1000 };
                timer.Tick += (sender, e) => form.Close();
                timer.Start();
            }
            return form;
        }
    }
}
