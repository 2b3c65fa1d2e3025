/*
 * Rebuilds Veltevex.AppConfigList, creating one AppConfigModel for each row that
 * D_AppConfig.GetAppConfig returns.
 */
using AutoScale.Model;
using RedisService;
using FormSystem.Common;
using FormSystem.DAL;
using System.Data;

namespace FormSystem.BLL
{
    /// <summary>
    /// Reloads the shared configuration list in Veltevex from the database.
    /// </summary>
    public class B_AppConfig
    {
        D_AppConfig dAppConfig = new D_AppConfig();
        public void GetAppConfigList()
        {
            try
            {
                var dt = dAppConfig.GetAppConfig("");
                // The list is cleared only after the query returns, so a failed query keeps the
                // old entries. A failure while reading rows leaves the list partly filled.
                Veltevex.AppConfigList.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    AppConfigModel model = new AppConfigModel();
                    // The id column must hold integer text. A database null becomes an empty
                    // string, which makes int.Parse throw to the caller, while the other columns
                    // simply turn nulls into empty strings.
                    model.id = int.Parse(row["id"].ToString());
                    model.GroupCode = row["GroupCode"].ToString();
                    model.ConfigItem = row["ConfigItem"].ToString();
                    model.ConfigTitle = row["ConfigTitle"].ToString();
                    model.ConfigValue = row["ConfigValue"].ToString();
                    model.SerialNumber = row["SerialNumber"].ToString();
                    model.LanguageWordCode = row["LanguageWordCode"].ToString();
                    Veltevex.AppConfigList.Add(model);
                }
            }
            catch { throw; }   
        }
    }
}
