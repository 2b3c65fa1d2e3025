using System.Data;
using FormSystem.dbHelper;

namespace FormSystem.DAL
{
    /// <summary>
    /// Configuration items (t_SYS_AppConfig), addressed by GroupCode and ConfigItem.
    /// </summary>
    public class D_AppConfig
    {
        /// <summary>The items of one group, or of every group when filter is empty, in SerialNumber order.</summary>
        public DataTable GetAppConfig(string filter)
        {
            return new DB().ExecuteDataTable(
                "select id,GroupCode,ConfigItem,ConfigTitle,ConfigValue,SerialNumber,LanguageWordCode from t_SYS_AppConfig" +
                " where @p0='' or GroupCode=@p0 order by GroupCode,SerialNumber", filter ?? "");
        }
    }
}
