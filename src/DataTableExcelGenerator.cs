using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security;

namespace ExcelGenerator
{
    /// <summary>
    /// Writes a DataTable as comma separated values, or as an Excel 2003 XML Spreadsheet
    /// (SpreadsheetML) workbook with one sheet.
    /// </summary>
    public class DataTableExcelGenerator : IExcelGenerator
    {
        private static readonly char[] CsvQuotedChars = new char[] { ',', '"', '\r', '\n' };

        /// <summary>
        /// A header line of the column names, then one line per row. A field holding a comma, a
        /// double quote or a line break is quoted, and DBNull is an empty field.
        /// </summary>
        public void ConvertToCsv(StreamWriter writer, DataTable table)
        {
            string[] fields = new string[table.Columns.Count];
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = CsvField(table.Columns[i].ColumnName);
            }
            writer.WriteLine(string.Join(",", fields));
            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i] = CsvField(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                }
                writer.WriteLine(string.Join(",", fields));
            }
        }

        /// <summary>
        /// One Worksheet named Sheet1 whose Table holds a header Row of the column names, then one
        /// Row per data row. Cells of numeric columns are Numbers, all others Strings, and DBNull
        /// is an empty cell.
        /// </summary>
        public void ConvertToXls(StreamWriter writer, DataTable table)
        {
            writer.WriteLine("<?xml version=\"1.0\"?>");
            writer.WriteLine("<?mso-application progid=\"Excel.Sheet\"?>");
            writer.WriteLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"" +
                " xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            writer.WriteLine("<Worksheet ss:Name=\"Sheet1\">");
            writer.WriteLine("<Table>");
            writer.Write("<Row>");
            foreach (DataColumn column in table.Columns)
            {
                WriteXlsCell(writer, "String", column.ColumnName);
            }
            writer.WriteLine("</Row>");
            foreach (DataRow row in table.Rows)
            {
                writer.Write("<Row>");
                foreach (DataColumn column in table.Columns)
                {
                    object value = row[column];
                    if (value == DBNull.Value)
                    {
                        writer.Write("<Cell/>");
                    }
                    else
                    {
                        WriteXlsCell(writer, IsNumeric(column.DataType) ? "Number" : "String",
                            Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
                writer.WriteLine("</Row>");
            }
            writer.WriteLine("</Table>");
            writer.WriteLine("</Worksheet>");
            writer.WriteLine("</Workbook>");
        }

        private static void WriteXlsCell(StreamWriter writer, string type, string text)
        {
            writer.Write("<Cell><Data ss:Type=\"{0}\">{1}</Data></Cell>", type, SecurityElement.Escape(text));
        }

        private static string CsvField(string text)
        {
            if (text.IndexOfAny(CsvQuotedChars) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
