/*
 * Checks the menu and authority tables and the rights built on them. D_Common loads the tables
 * into Veltevex once IsAppStarted is reset, and D_Auth and D_Api read rights for the current user
 * or for the default group. AddInFormParts loads the form plug-ins from the menu folders. The
 * authority test rewrites the XML file on disk and restores its original bytes in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using ComponentParts;
using ComponentParts.IComposeEvent;
using MenuAuthority.ComposeParts;
using MenuAuthority.Common;
using MenuAuthority.DAL;
using Xunit;

/// <summary>The menu tables, the rights read from them and the DB, and the plug-in loader.</summary>
public class MenuDataTests
{
    public MenuDataTests() { Station.Start(); }

    /// <summary>
    /// Distinct, sorted menu numbers, so the checks do not depend on row order or repeated rows.
    /// </summary>
    static string[] Menus(System.Data.DataTable dt)
    {
        return dt.Rows.Cast<System.Data.DataRow>().Select(r => r["MenuNo"].ToString()).Distinct().OrderBy(m => m).ToArray();
    }

    [Fact]
    public void Menu_tables_load_and_a_saved_table_is_what_the_next_load_reads()
    {
        // Reset before each new D_Common, so that each one loads the tables again.
        Veltevex.IsAppStarted = false;
        new D_Common();
        Assert.Equal("FormSystem", Veltevex.dtMenu.Select("MenuNo='M013'")[0]["MenuPath"]);
        Assert.Equal(8, Veltevex.dtMenuAuth.Select("AllRoleDefaultHave = 1").Length);
        Assert.Equal("称量记录", Veltevex.dtAuthority.Select("AuthNo='M013'")[0]["DefaultText"]);

        // The file's bytes are kept so that finally restores it exactly, even after a failed
        // assertion.
        byte[] shipped = File.ReadAllBytes(Veltevex.xmlFilePathAuthority);
        try
        {
            Veltevex.dtAuthority.Rows.Add("mt-auth", "mt text", "mt-code");
            new D_Common().SaveDtToXml(Veltevex.xmlFilePathAuthority, Veltevex.dtAuthority);
            Veltevex.IsAppStarted = false;
            // Nulled so the next load has to rebuild the table from the saved file.
            Veltevex.dtAuthority = null;
            new D_Common();
            Assert.Equal("mt text", Veltevex.dtAuthority.Select("AuthNo='mt-auth'")[0]["DefaultText"]);
        }
        finally
        {
            File.WriteAllBytes(Veltevex.xmlFilePathAuthority, shipped);
            Veltevex.IsAppStarted = false;
            // Reloads from the restored file, so later tests see the original table.
            new D_Common();
        }
    }

    [Fact]
    public void Rights_come_from_the_users_valid_groups_and_else_from_the_default_group()
    {
        // mt-r1 is valid and mt-r2 is not; the user belongs to both, so only mt-r1's menu M031 is
        // expected.
        Station.Exec("insert into t_SYS_UserGroup (UserGroupNo, UserGroupNameText, IsValid, IsDefault) values ('mt-r1', 'r1', 1, 0), ('mt-r2', 'r2', 0, 0)");
        // The AuthType 2 rows give M035 the top-level authority M013 (parent "0") and M013-sub
        // beneath it; GetAuthByMenuNo is expected to return only M013.
        Station.Exec("insert into t_SYS_UserGroupAuthority (UserGroupNo, MenuNo, AuthNo, ParentAuthNo, AuthType) values " +
            "('mt-r1', 'M031', null, null, 0), ('mt-r2', 'M032', null, null, 0), ('mt-r1', 'M035', 'M013', '0', 2), ('mt-r1', 'M035', 'M013-sub', 'M013', 2)");
        Station.User("mt-rights", "pw", "mt-r1", "mt-r2");

        Veltevex.UserName = "mt-rights";
        Veltevex.UserGroupNo = "mt-r1";
        Assert.Equal(new[] { "M031" }, Menus(new D_Auth().GetAuthorityMenu()));
        Assert.Equal(new[] { "M013" }, new D_Api().GetAuthByMenuNo("M035"));

        // Logged out (Logout clears the user, then takes the default group's rights).
        Veltevex.UserName = Veltevex.UserGroupNo = "";
        // With no user or group, rights come from the default group: menus M001 to M008 through
        // both D_Auth and D_Management, and no authorities for M035.
        var loggedOut = new[] { "M001", "M002", "M003", "M004", "M005", "M006", "M007", "M008" };
        Assert.Equal(loggedOut, Menus(new D_Auth().GetAuthorityMenu()));
        Assert.Equal(loggedOut, Menus(new D_Management().GetGroupAuthDefault()));
        Assert.Empty(new D_Api().GetAuthByMenuNo("M035"));
    }

    [Fact]
    public void The_weighing_history_M013_loads_from_its_menu_folder_with_the_values_it_imports()
    {
        // The folders GenerateMenu hands the loader: the distinct MenuPath values of the menu;
        // M013's exe (FormSystem.exe, built beside this test) is placed in its own as the host ships it.
        var paths = Veltevex.dtMenu.Rows.Cast<System.Data.DataRow>().Select(r => r["MenuPath"].ToString()).Where(p => p.Trim() != "").Distinct().ToArray();
        // M013's MenuPath, "FormSystem" per the first test, becomes a folder under the base
        // directory that holds a copy of the exe.
        string m013 = Veltevex.dtMenu.Select("MenuNo='M013'")[0]["MenuPath"].ToString();
        string dir = AppDomain.CurrentDomain.BaseDirectory + m013;
        Directory.CreateDirectory(dir);
        File.Copy(AppDomain.CurrentDomain.BaseDirectory + "FormSystem.exe", Path.Combine(dir, "FormSystem.exe"), true);
        var api = new D_Api { getExpiryDateDog = () => null };

        // A nonexistent folder is added to the paths; the load must still succeed and find M013.
        var parts = new AddInFormParts(paths.Concat(new[] { "MT-no-such-folder" }).ToArray(), api.systemConfig, api.loginUser, api.languageDic, api.getExpiryDateDog);

        var part = Assert.Single(parts.ext_FormPartLists, p => (string)p.Metadata["name"] == "M013");
        using (var form = part.CreateExport().Value)
        {
            Assert.Equal("FormSystem.Forms.frm_Rpt_WeighingRecord", form.GetType().FullName);
            // Each imported field on the form is the very object held by D_Api, so the form shares
            // the host's dictionaries.
            foreach (var imported in new[] { "systemConfig", "loginUser", "languageDic" })
                Assert.Same(api.GetType().GetField(imported).GetValue(api), form.GetType().GetField(imported).GetValue(form));
        }
    }
}
