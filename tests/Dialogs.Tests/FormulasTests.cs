/*
 * Opens the two dialogs that add a material to a recipe, one for a bin material and one for a
 * manual-scale material, on the dialogs' database and a Redis word hash. Each test enters a weight
 * that is no number, then a good one, presses Save through Ui.Run, which gathers the message-box
 * texts shown, and reads back the entry row, the recipe's total weight, the material's parameter
 * row and the operation log. Saving the same material again must be refused and change nothing.
 * Dispose removes the word hash after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FormSystem.Common;
using FormSystem.Model;
using Formulas;
using RedisService.Redis;
using Xunit;

// 013: the dialogs that add a material to a recipe, opened as the recipe screen would.
[Collection("screens")]
public class FormulasTests : IDisposable
{
    /// <summary>
    /// The user name shows up as the operator in each operation log row checked below.
    /// </summary>
    static Dictionary<string, string> User = new Dictionary<string, string> { { "UserNo", "u7" }, { "UserName", "Operator 7" } };

    /// <summary>The host's language, whose glossary has the words of the two refusals.</summary>
    static Dictionary<string, string> Host()
    {
        // Database 15 holds the word hashes; the hash named by the host's language gives the words
        // of the two refusals the asserts expect.
        var glossary = new RedisServer("", "127.0.0.1", 6379).GetDataBase(15).RedisDatabase;
        glossary.HashSet("xx-Dialogs-FE", "W0026", "Material already in the recipe");
        glossary.HashSet("xx-Dialogs-FE", "W0047", "Weight is not a number");
        return new Dictionary<string, string> { { "Language", "xx-Dialogs-FE" } };
    }

    /// <summary>
    /// xunit calls this after each test: the word hash is removed and Veltevex.Language is set to
    /// "xx-Dialogs" instead of staying on this test's language.
    /// </summary>
    public void Dispose()
    {
        new RedisServer("", "127.0.0.1", 6379).GetDataBase(15).RedisDatabase.KeyDelete("xx-Dialogs-FE");
        Veltevex.Language = "xx-Dialogs";
    }

    static FormulaModel Recipe(string guid, string code)
    {
        // The recipe starts with a total weight of 1; each test expects its entry's weight added
        // to that.
        Data.Exec("insert into t_MFG_Formula([GUID],FormulaCode,FormulaName,FormulaVersion,MachineCode,MaterialTotalWeight) values(@p0,@p1,'recipe','1',0,1)", guid, code);
        return new FormulaModel { GUID = guid, FormulaCode = code, FormulaVersion = "1" };
    }

    static string[] Log(string material)
    {
        // The log rows of one material in the order they were written, each row's fields joined by
        // spaces.
        return Data.Rows("select OperatingForm,OperatingType,Operator,Field,NewValue from t_SYS_OperationLog where OperatingObject=@p0 order by id", material)
            .AsEnumerable().Select(r => string.Join(" ", r.ItemArray)).ToArray();
    }

    [Fact]
    public void A_bin_material_is_added_with_its_bin_parameters_once()
    {
        // A static setting: 0 here, for the bin dialog, and 1 in the manual-scale test.
        Veltevex.OnLineManualScaleType = 0;
        Data.Exec("insert into t_BAS_Parts(PartNo,PartName,PartClass,Units) values('FE-P1','Sugar','5','kg')");
        // The bucket that ties FE-P1 to channel FE03, and the machine parameters of that channel,
        // which the dialog copies into the recipe's parameter row.
        Data.Exec("insert into t_BAS_Buckets(MachineID,MachineCode,BucketGroup,BucketNo,PartNo) values(0,0,'A','FE03','FE-P1')");
        Data.Exec("insert into t_BAS_MachineParameter(MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching) values(0,0,'FE03',0.2,0.1,0.003,0.05,0.01)");
        using (var form = new frm_FormulaEntryAdd(Recipe("fe-g", "FE-F")) { loginUser = User, systemConfig = Host() })
        {
            int added = 0;
            form.AfterAdd += () => added++;
            // Showing the dialog must bring up no message box.
            Assert.Empty(Ui.Run(form.Show));
            Assert.Equal("FE-F", Ui.Find<TextBox>(form, "txtFormulaCode").Text);
            var material = Ui.Find<ComboBox>(form, "cbMaterial");
            var weight = Ui.Find<TextBox>(form, "txtWt");
            var save = Ui.Find<Button>(form, "btnSave");
            material.SelectedValue = "FE-P1";
            Assert.Equal("FE-P1-Sugar", material.Text);
            // The bin box is filled from the material's bucket row.
            Assert.Equal("FE03", Ui.Find<ComboBox>(form, "cbTank").Text);   // the material's bin

            weight.Text = "12g";
            // "12g" is refused with the glossary's word; nothing is saved and AfterAdd is not
            // raised.
            Assert.Equal(new[] { "Weight is not a number" }, Ui.Run(save.PerformClick));
            weight.Text = "250";
            Assert.Empty(Ui.Run(save.PerformClick));
            Assert.Equal(1, added);
            // After a save the weight box is cleared and AfterAdd fires once.
            Assert.Equal("", weight.Text);
            // Numbers are formatted with "0.####", so the column's numeric type does not matter:
            // 250 entered is stored as 0.25.
            Assert.Equal("FE-P1 0.25", string.Join(" ", Data.Rows("select MaterialNo,MaterialWeight from t_MFG_FormulaEntry where MFormulaGUID='fe-g'").Rows[0].ItemArray.Select(v => v is decimal || v is double ? Convert.ToDecimal(v).ToString("0.####") : v)));
            // 1 + 0.25 = 1.25: the entry's weight is added to the recipe's starting total.
            Assert.Equal(1.25m, Convert.ToDecimal(Data.Scalar("select MaterialTotalWeight from t_MFG_Formula where [GUID]='fe-g'")));
            var parameters = Data.Rows("select FormulaCode,FormulaVersion,MaterialNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_MFG_FormulaParameter where FormulaCode='FE-F'").AsEnumerable().Single();
            // The bin's speeds, tolerance, drop difference and inching are copied unchanged.
            Assert.Equal("FE-F 1 FE-P1 0.2 0.1 0.003 0.05 0.01", string.Join(" ", parameters.ItemArray.Select(v => v is string ? v : Convert.ToDecimal(v).ToString("0.####"))));
            // Four log rows: recipe code, material, bin, and the weight as entered (250, not
            // 0.25).
            Assert.Equal(new[] { "W1194 W1189 Operator 7 W0030 FE-F", "W1194 W1189 Operator 7 W0003 FE-P1", "W1194 W1189 Operator 7 W0013 FE03", "W1194 W1189 Operator 7 W0037 250" }, Log("FE-P1"));

            // The material again: refused, the recipe keeps one entry and its total.
            weight.Text = "100";
            // A second entry for the same material is refused, and the checks below show the entry
            // count, total and AfterAdd count unchanged.
            Assert.Equal(new[] { "Material already in the recipe" }, Ui.Run(save.PerformClick));
            Assert.Equal(1, Convert.ToInt32(Data.Scalar("select count(id) from t_MFG_FormulaEntry where MFormulaGUID='fe-g'")));
            Assert.Equal(1.25m, Convert.ToDecimal(Data.Scalar("select MaterialTotalWeight from t_MFG_Formula where [GUID]='fe-g'")));
            Assert.Equal(1, added);
        }
    }

    [Fact]
    public void A_manual_scale_material_is_added_with_the_manual_parameters()
    {
        Veltevex.OnLineManualScaleType = 1;
        // A second static setting this dialog depends on, set here so an earlier test's value
        // cannot leak in.
        Veltevex.MSBucket = false;
        Data.Exec("insert into t_BAS_Parts(PartNo,PartName,PartClass,Units) values('FM-P1','Pepper','5','kg')");
        using (var form = new frm_FormulaEntryAddManual(Recipe("fm-g", "FM-F")) { loginUser = User, systemConfig = Host() })
        {
            int added = 0;
            form.AfterAdd += () => added++;
            Assert.Empty(Ui.Run(form.Show));
            var material = Ui.Find<ComboBox>(form, "cbMaterial");
            material.SelectedValue = "FM-P1";
            Assert.Equal("FM-P1-Pepper", material.Text);
            var weight = Ui.Find<TextBox>(form, "txtWt");
            var save = Ui.Find<Button>(form, "btnSave");
            weight.Text = "5 kg";
            // A number followed by a unit is refused as well.
            Assert.Equal(new[] { "Weight is not a number" }, Ui.Run(save.PerformClick));
            weight.Text = "500";
            Assert.Empty(Ui.Run(save.PerformClick));
            Assert.Equal(1, added);
            Assert.Equal(0.5m, Convert.ToDecimal(Data.Scalar("select MaterialWeight from t_MFG_FormulaEntry where MFormulaGUID='fm-g' and MaterialNo='FM-P1'")));
            // 500 entered is stored as 0.5, and the total becomes 1 + 0.5 = 1.5.
            Assert.Equal(1.5m, Convert.ToDecimal(Data.Scalar("select MaterialTotalWeight from t_MFG_Formula where [GUID]='fm-g'")));
            // No bin: the fixed parameters of a manual material.
            var parameters = Data.Rows("select MaterialNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_MFG_FormulaParameter where FormulaCode='FM-F'").AsEnumerable().Single();
            // Tolerance 0.005 and all else 0: with no bucket row for this material, the saved
            // parameters are these fixed values.
            Assert.Equal("FM-P1 0 0 0.005 0 0", string.Join(" ", parameters.ItemArray.Select(v => v is string ? v : Convert.ToDecimal(v).ToString("0.####"))));
            // Three log rows this time, with no bin row.
            Assert.Equal(new[] { "W0737 W1189 Operator 7 W0030 FM-F", "W0737 W1189 Operator 7 W0003 FM-P1", "W0737 W1189 Operator 7 W0037 500" }, Log("FM-P1"));
            weight.Text = "100";
            Assert.Equal(new[] { "Material already in the recipe" }, Ui.Run(save.PerformClick));
            // The refused duplicate does not raise AfterAdd.
            Assert.Equal(1, added);
        }
    }
}
