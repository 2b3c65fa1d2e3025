using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Linq;
using AutoScale;
using ComponentParts;
using ComponentParts.IComposeEvent;
using RedisService.Redis;
using Xunit;

/// <summary>The shell's own decisions: what it hands its parts, and under which names.</summary>
public class PartsHostTests
{
    [Fact]
    public void The_parts_get_the_settings_the_user_and_the_glossary_under_the_names_they_import()
    {
        // The Printer assembly is the catalog, so its part is composed and its imports must be met
        // by the host's exports.
        var host = new PartsHost(new AssemblyCatalog(typeof(Printer.Printer).Assembly));

        var settings = host.Parts.GetExportedValue<Dictionary<string, string>>("SystemConfig");
        // Assert.Same checks identity: a part that edits these settings edits the Api's dictionary
        // too.
        Assert.Same(host.Api.systemConfig, settings);
        foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            Assert.Equal(ConfigurationManager.AppSettings[key], settings[key]);
        // RedisConns is checked on its own: it must be present, with an empty value.
        Assert.Equal("", settings["RedisConns"]);
        // What D_Api fills at login, and the glossary it hands its plug-ins.
        Assert.Same(host.Api.loginUser, host.Parts.GetExportedValue<Dictionary<string, string>>("LoginUser"));
        Assert.Same(host.Api.languageDic, host.Parts.GetExportedValue<Dictionary<string, Hashtable>>("LanguageDic"));
        // One glossary instance is exported under two contract names, LanguageDic and Languages.
        Assert.Same(host.Api.languageDic, host.Parts.GetExportedValue<Dictionary<string, Hashtable>>("Languages"));
        Assert.Same(host.SystemRealParams, host.Parts.GetExportedValue<Dictionary<string, Hashtable>>("SystemRealParams"));
        Assert.NotNull(host.Api.MenuClick);
        // The label printer is made with them.
        Assert.IsType<Printer.Printer>(Assert.Single(host.Parts.GetExportedValues<IActionCompose>()));
    }

    [Fact]
    public void The_glossary_is_read_from_Redis_db_15_for_the_setting_language_and_each_menu_language_and_the_menu_reads_it_before_login()
    {
        var db15 = new RedisServer("", "127.0.0.1", 6379).GetDataBase(15).RedisDatabase;
        // A new code each run, so a field left over from an earlier run cannot make the lookup
        // pass.
        string code = "W-" + Guid.NewGuid().ToString("N");
        db15.HashSet("xx-AutoScaleTests", code, "word");
        db15.HashSet("xx-AutoScaleTests", "M031", "Users (test)");
        try
        {
            // An empty TypeCatalog composes no parts, so the glossary is filled while the host
            // itself is built.
            var glossary = new PartsHost(new TypeCatalog()).Api.languageDic;

            Assert.Equal("word", glossary["xx-AutoScaleTests"][code]);
            // Keys are sorted ordinally so the check does not depend on the dictionary's order,
            // and exactly four languages are expected.
            Assert.Equal(new[] { "en-US", "xx-AutoScaleTests", "zh-CN", "zh-TW" }, glossary.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // D_Api's menu headers: the word of each menu number, with no Redis glossary of Veltevex's yet.
            Assert.Equal("Users (test)", MenuAuthority.Common.Veltevex.GetWordByCode("M031"));
        }
        finally
        {
            // Runs whether or not the asserts passed, and removes both fields written above.
            db15.HashDelete("xx-AutoScaleTests", code);
            db15.HashDelete("xx-AutoScaleTests", "M031");
        }
    }

    [Fact]
    public void The_dongle_answer_is_passed_on_and_no_answer_does_not_let_Start_run()
    {
        var host = new PartsHost(new TypeCatalog());
        var checkDog = host.Parts.GetExportedValue<ActionReturnParamsEventArgs>("CheckDog");
        var dongle = new Dongle.UsbDongle();

        // Both answers come from a UsbDongle queried directly, so the test holds whatever this
        // machine's dongle answers.
        Assert.Equal(dongle.Check(true), checkDog(true));
        Assert.Equal(dongle.Check(false), checkDog(false));
        Assert.Equal(dongle.ExpiryDate(), host.Parts.GetExportedValue<ActionReturnEventArgs>("GetExpiryDateDog")());
        // The display runs Start (SystemRun) only on a boxed true from CheckDog(true).
        Assert.False(checkDog(true) is true);
    }
}
