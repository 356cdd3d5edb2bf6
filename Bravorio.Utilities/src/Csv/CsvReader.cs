/*
 * Writes DataTable contents as delimited text lines. CsvSettings supplies the separator, quote
 * character and encoding, which default to ';', a double quote and UTF-8. DataTableToCsv writes an
 * optional header of column captions and then one line per row through BuildCsvLine. BuildCsvLine
 * joins the values with the separator and passes each one through BuildQuotedString.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

namespace Bravorio.Utilities.Csv
{
    #region CsvReader

    public class CsvReader
    {
 

    }

    #endregion

    #region CsvSettings

    public class CsvSettings
    {
        #region Fields

        public static CsvSettings sDefault = new CsvSettings();

        public const string cXmlAttributeQuoteCharacter = "quoteCharacter";
        public const string cXmlAttributeSeparator = "separator";
        public const string cXmlAttributeEncoding = "encoding";

        private char mQuoteCharacter;
        private Encoding mEncoding;
        private char mSeparator;

        #endregion

        #region Constructors

        public CsvSettings()
        {
            mQuoteCharacter = '"';
            mSeparator = ';';
            mEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// Arguments are stored as given, with no checks.
        /// </summary>
        public CsvSettings(char separator, char quoteCharacter, Encoding encoding)
        {
            mQuoteCharacter = quoteCharacter;
            mEncoding = encoding;
            mSeparator = separator;
        }

        #endregion

        #region Properties

        public char Separator
        {
            get { return mSeparator; }
        }

        public Encoding Encoding
        {
            get { return mEncoding; }
        }

        public char QuoteCharacter
        {
            get { return mQuoteCharacter; }
        } 

        #endregion

    }

    #endregion

    #region CsvWriter

    public class CsvWriter
    {
        public static void DataTableToCsv(DataTable dataTable, Boolean append, String fileName, CsvSettings csvSettings)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            // The file is opened in append mode when asked; the header row is written only when
            // there are no rows in it yet to append to.
            var writeHeader = !append || !File.Exists(fileName) || new FileInfo(fileName).Length == 0;
            // When append is false, any existing file is overwritten.
            using (var writer = new StreamWriter(fileName,append,csvSettings.Encoding))
            {
                // write column header
                var values = new object[dataTable.Columns.Count];
                for (var i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Column captions form the header row; they are collected even when
                    // writeHeader is false.
                    values[i] = dataTable.Columns[i].Caption;
                }
                if (writeHeader)
                {
                    writer.WriteLine(BuildCsvLine(csvSettings, values));
                }

                //for each row 
                foreach (DataRow row in dataTable.Rows)
                {
                    // ItemArray gives the row's values in column order, which matches the header.
                    writer.WriteLine(BuildCsvLine(csvSettings, row.ItemArray));
                }
            }
        }

        public static String BuildCsvLine(CsvSettings csvSettings, Object[] values)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < values.Length; i++)
            {
                // A null value becomes an empty field; any other value is written through
                // ToString.
                var currentValue = (values[i] != null) ? values[i].ToString() : String.Empty;
                sb.Append(BuildQuotedString(currentValue, csvSettings));
                // No separator follows the last value. Example with default settings: values "a",
                // null, "x;y" give a;;"x;y".
                if (i < values.Length - 1)
                {
                    sb.Append(csvSettings.Separator);
                }
            }
            return sb.ToString();
        }

        public static String BuildQuotedString(String text, CsvSettings csvSettings)
        {
            // Null or empty text gives an empty field.
            if (string.IsNullOrEmpty(text))
            {
                return String.Empty;
            }
            // Only text that contains the separator is wrapped in the quote character; the text
            // inside is left as it is.
            if (text.Contains(csvSettings.Separator.ToString()))
            {
                return String.Format("{0}{1}{0}", csvSettings.QuoteCharacter, text); 
            }
            return text;
        }
    }

    #endregion
}
