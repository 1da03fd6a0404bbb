using System;
using System.Data;
using ExcelGeneratorSaveDialogControl;

namespace Example
{
    /// <summary>
    /// Shows the save dialog and writes a small table to the .csv or .xls file that is chosen.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            DataTable table = new DataTable("People");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Age", typeof(int));
            table.Rows.Add("Ada, Countess", 36);
            table.Rows.Add("Alan \"Prof\" Turing", 41);

            using (ExcelGeneratorSaveDialog dialog = new ExcelGeneratorSaveDialog())
            {
                dialog.ExportDataTable = table;
                dialog.ProcessAndShowDialog();
            }
        }
    }
}
