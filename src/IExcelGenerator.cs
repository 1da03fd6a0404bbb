using System.Data;
using System.IO;

namespace ExcelGenerator
{
    /// <summary>
    /// Writes a DataTable into a writer in one of the formats that ExcelGeneratorSaveDialog
    /// offers. The caller owns the writer, and flushes and closes it.
    /// </summary>
    public interface IExcelGenerator
    {
        void ConvertToXls(StreamWriter writer, DataTable table);

        void ConvertToCsv(StreamWriter writer, DataTable table);
    }
}
