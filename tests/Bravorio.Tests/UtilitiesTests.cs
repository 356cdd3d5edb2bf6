/*
 * Unit tests for the utility library: integer-list parsing and its editor control, the barcode
 * reader fed key codes, CSV writing, big-endian byte conversion, API error texts and a label that
 * shrinks its font. Each test builds its own objects, and the control tests host them in a Form
 * that is disposed when the test ends.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bravorio.Utilities;
using Bravorio.Utilities.ByteConverter;
using Bravorio.Utilities.Controls;
using Bravorio.Utilities.Csv;
using Bravorio.Utilities.RemotePC;
using Xunit;
using Reader = Bravorio.Utilities.BarcodeReader.BarcodeReader;

namespace Bravorio.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void IntegerValuesParseRangesDuplicatesAndZero()
        {
            // Here 1-3 ascends and 6-4 descends in the order given, the empty entry adds nothing,
            // and Parse keeps both the zero and the repeated 2.
            Assert.Equal(new[] { 1, 2, 3, 6, 5, 4, 0, 2 }, IntegerValues.Parse("1-3;6-4;;0;2"));
            var values = new IntegerValues { Values = "3;0;1-3;-5" };
            // By default the zero and the second 3 are dropped, first-seen order is kept, and the
            // entry -5 gives 5.
            Assert.Equal(new[] { 3, 1, 2, 5 }, values.GetValues());
            values.EnableZeroValues = values.EnableDuplicatedValues = true;
            // With both flags on, the zero and the repeated 3 stay in, sorted ascending.
            Assert.Equal(new[] { 0, 1, 2, 3, 3, 5 }, values.GetSortedValues());
            Assert.Equal("CA", new string(new IntegerValues { Values = "3;1" }.GetValuesAsChar()));
            // An entry of a dash alone passes validation and holds no value.
            Assert.Equal(new[] { 1, 4 }, new IntegerValues { Values = "1;-;4" }.GetValues());
        }

        [Fact]
        public void IntegerValuesRejectBadTextAndKeepTheOld()
        {
            var values = new IntegerValues { Values = "1-2" };
            int changes = 0;
            // Counts change events, so that failed assignments can be shown to raise none.
            values.ValuesChanged += (sender, e) => changes++;
            Assert.Throws<ArgumentException>(() => values.Values = "1-2-3");
            Assert.Throws<ArgumentException>(() => values.Values = "1;x");
            Assert.Equal("1-2", values.Values);
            values.Values = "4";
            Assert.Equal(1, changes);
            Assert.Throws<ArgumentException>(() => IntegerValues.Parse("2-a"));
        }

        private static bool Type(Reader reader, params Keys[] keys)
        {
            // ToList forces every key through CheckBarcodeKey before Last takes the result of the
            // final key.
            return keys.Select(x => reader.CheckBarcodeKey((int)x)).ToList().Last();
        }

        [Fact]
        public void BarcodeReaderReadsBetweenStartAndEndTag()
        {
            var reader = new Reader();
            // The start tag alone completes no barcode.
            Assert.False(Type(reader, reader.StartTag.Select(x => (Keys)x).ToArray()));
            // A shift key not after 3 is typed with capitals and stays out of the barcode.
            Assert.True(Type(reader, Keys.ShiftKey, Keys.A, Keys.D1, Keys.D3, Keys.ShiftKey));
            Assert.Equal("A1", reader.BarcodeString);
            Assert.EndsWith("5116" + "1665495116", reader.KeyValues);

            // Twenty characters without an end tag drop the barcode until the next start tag.
            Type(reader, reader.StartTag.Select(x => (Keys)x).ToArray());
            Type(reader, Enumerable.Repeat(Keys.B, 20).ToArray());
            // After the overlong run, the end keys return false.
            Assert.False(Type(reader, Keys.C, Keys.D3, Keys.ShiftKey));
            Assert.Equal(string.Empty, reader.BarcodeString);
        }

        [Fact]
        public void CsvWriterQuotesOnlyFieldsWithTheSeparator()
        {
            var settings = new CsvSettings(',', '\'', System.Text.Encoding.UTF8);
            // Only "b,c" contains the separator ',' and is wrapped in the quote '\''. The null
            // becomes an empty field, and the double quotes and ';' in the last field are written
            // unchanged.
            Assert.Equal("a,'b,c',,\"d;\"", CsvWriter.BuildCsvLine(settings, new object[] { "a", "b,c", null, "\"d;\"" }));

            var table = new DataTable();
            table.Columns.Add("Name").Caption = "Device;Name";
            table.Columns.Add("Node", typeof(int));
            table.Rows.Add("x;y", 3);
            string file = Path.GetTempFileName();
            CsvWriter.DataTableToCsv(table, false, file, CsvSettings.sDefault);
            // The first call writes the caption header and the row, and the second, with true,
            // appends only the row.
            CsvWriter.DataTableToCsv(table, true, file, CsvSettings.sDefault);
            // The column caption, not its name, is the header, and like "x;y" it is quoted because
            // ';' is the default separator.
            string rows = "\"Device;Name\";Node" + Environment.NewLine + "\"x;y\";3" + Environment.NewLine;
            Assert.Equal(rows + "\"x;y\";3" + Environment.NewLine, File.ReadAllText(file));
            File.Delete(file);
            Assert.Throws<ArgumentNullException>(() => CsvWriter.DataTableToCsv(table, false, "", CsvSettings.sDefault));
        }

        [Fact]
        public void ConvertHelperReadsAndWritesBigEndian()
        {
            var bytes = new byte[] { 0, 0x12, 0x34, 0xFF, 0x38 };
            // Bytes are read most-significant first: 0x12,0x34 gives 0x1234, and 0xFF,0x38 as a
            // signed short gives -200, which divided by the scale 10 gives -20.0.
            Assert.Equal(0x1234, ConvertHelper.ToUshort(bytes, 1));
            Assert.Equal(-200, ConvertHelper.ToShort(bytes, 3));
            Assert.Equal(-20.0, ConvertHelper.ToDoubleOfScaledShort(bytes, 3, 10));
            Assert.Equal(0x001234FFu, ConvertHelper.ToUint(bytes, 0));
            Assert.Equal(0x1234FF38, ConvertHelper.ToInt(bytes, 1));
            Assert.Equal(-2, ConvertHelper.ToInt(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, 0));
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, ConvertHelper.UintToByteArray(0x12345678));
            // 1.5f is the IEEE 754 pattern 0x3FC00000 written most-significant byte first, and
            // 0xC0200000 read back in the same order is -2.5.
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0 }, ConvertHelper.FloatToMotorola(1.5f));
            Assert.Equal(-2.5, ConvertHelper.MotorolaToDouble(new byte[] { 0xC0, 0x20, 0, 0 }, 0));
            Assert.Equal(0x34, ConvertHelper.LowByte(0x1234));
            Assert.Equal(0x12, ConvertHelper.HighByte(0x1234));
        }

        [Fact]
        public void ApiErrorDescribesKnownNumbersAndNoneOtherwise()
        {
            // A known number gives its text followed by the number in parentheses, and an unknown
            // one gives "none".
            Assert.Equal("No such file or directory (2)", API_Error.GetAPIErrorMessageDescription(2));
            Assert.Equal("none", API_Error.GetAPIErrorMessageDescription(100000));
        }

        [Fact]
        public void AutoSizeableLabelShrinksOnlyUntilTheTextFits()
        {
            using (var form = new Form())
            {
                var control = new AutoSizeableLabelControl { Size = new Size(360, 20) };
                form.Controls.Add(control);
                // Three lines are taller than the client; they fit the width at the first size
                // tried, two thirds of the client height in points.
                control.Text = "1099" + Environment.NewLine + "Muster Hans" + Environment.NewLine + "SUI";
                // Two thirds of the 20-pixel client height is 13.33 points, compared to two
                // decimal places.
                Assert.Equal(40 / 3.0, control.Controls[0].Font.Size, 2);
            }
        }

        [Fact]
        public void IntegerValuesEditorRejectsBadTextOnValidation()
        {
            using (var form = new Form())
            {
                var editor = new IntegerValuesEditor { Text = "1-3" };
                form.Controls.Add(editor);
                // The Text setter validates at once and keeps the old text when it fails.
                Assert.Throws<ArgumentException>(() => editor.Text = "x");
                Assert.Equal("1-3", editor.Text);

                // Typed text does not pass the Text setter; validation catches it.
                editor.EditValue = "1-2-3";
                Assert.False(form.ValidateChildren());
                Assert.StartsWith("Invalid IntegerValues syntax", editor.ErrorText);
                // The failed validation leaves the values from "1-3" in place.
                Assert.Equal(new[] { 1, 2, 3 }, editor.IntegerValues.GetValues());

                editor.EditValue = "0;5";
                Assert.True(form.ValidateChildren());
                // "0;5" validates, and the zero is dropped by default.
                Assert.Equal(new[] { 5 }, editor.IntegerValues.GetValues());
            }
        }
    }
}
