using System.Data;
using FormSystem.dbHelper;

/// <summary>The dialogs' database (a new stand-in file each run): rows a test writes and reads.</summary>
static class Data
{
    static Data()
    {
        System.IO.File.Delete("dialogs-tests.sqlite");
        // Ui ends the base directory with its separator, where the base forms find the form-word mapping.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Ui).TypeHandle);
    }

    public static void Exec(string sql, params object[] values) { new DB().ExecuteNonQuery(sql, values); }
    public static DataTable Rows(string sql, params object[] values) { return new DB().ExecuteDataTable(sql, values); }
    public static object Scalar(string sql, params object[] values) { return new DB().ExecuteScalar(sql, values); }
}
