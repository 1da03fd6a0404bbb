namespace ExcelGenerator
{
    /// <summary>
    /// Hands out the generator that ExcelGeneratorSaveDialog writes with.
    /// </summary>
    public static class ExcelGeneratorFactory
    {
        public static IExcelGenerator GetExcelGenerator()
        {
            return new DataTableExcelGenerator();
        }
    }
}
