using System;
using System.Data;
using FormSystem.dbHelper;
using MenuAuthority.Common;

namespace MenuAuthority.DAL
{
    /// <summary>
    /// Base of the 014 DAL. The first one created after a start, or after D_Auth.Reset has cleared
    /// IsAppStarted, loads the menu tables from XML\ beside the assembly (Menu.xml, and the two
    /// tables SaveDtToXml writes back: MenuAuth.xml and Authority.xml) and, when the group table is
    /// empty (a reset), makes again the group 'sa' with its user 'sysowner' (password 1234) and the
    /// default group.
    /// </summary>
    public class D_Common
    {
        public D_Common()
        {
            if (Veltevex.IsAppStarted) return;
            // Set first: the DB helper's callers below are D_Common too.
            Veltevex.IsAppStarted = true;

            string dir = Veltevex.AssemblyDirectory + @"\XML\";
            Veltevex.xmlFilePathMenuAuth = dir + "MenuAuth.xml";
            Veltevex.xmlFilePathAuthority = dir + "Authority.xml";
            Veltevex.dtMenu = ReadXml(dir + "Menu.xml");
            Veltevex.dtMenuAuth = ReadXml(Veltevex.xmlFilePathMenuAuth);
            Veltevex.dtAuthority = ReadXml(Veltevex.xmlFilePathAuthority);

            DB db = new DB();
            if (Convert.ToInt32(db.ExecuteScalar("select count(*) from t_SYS_UserGroup")) == 0)
            {
                string sql = "insert into t_SYS_UserGroup (UserGroupNo, UserGroupName, UserGroupNameText, IsValid, IsDefault) values (@p0, @p0, @p1, 1, @p2)";
                db.ExecuteNonQuery(sql, "sa", "sa", 0);
                db.ExecuteNonQuery(sql, "default", "默认", 1);
                db.ExecuteNonQuery("insert into t_SYS_User (UserNo, UserName, UserNickName, Password, UserGroupNo, IsValid) values (@p0, @p0, @p0, @p1, @p2, 1)",
                    "sysowner", Veltevex.md5("1234"), "sa");
                db.ExecuteNonQuery("insert into t_SYS_UserGroupMapping (UserName, UserGroupNo) values (@p0, @p1)", "sysowner", "sa");
            }
        }

        private static DataTable ReadXml(string path)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(path);
            return ds.Tables[0];
        }

        /// <summary>Writes the table back to its file, with its schema, for the next load.</summary>
        public void SaveDtToXml(string path, DataTable dt)
        {
            dt.WriteXml(path, XmlWriteMode.WriteSchema);
        }
    }
}
