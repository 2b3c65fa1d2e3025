using System.Data;

namespace FormSystem.ReportPrint
{
    /// <summary>
    /// Hands the data to print to Frm_PrintSet_V2: the caller puts it in DataToPrint before it
    /// opens the form, and the form's first table is the grid it prints.
    /// </summary>
    public static class MyDLL
    {
        public static DataSet DataToPrint = new DataSet();

        public static DataSet SendOut()
        {
            return DataToPrint;
        }
    }
}
