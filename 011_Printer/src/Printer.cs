/*
 * Runs as an exported action that watches a Redis hash for new print jobs and prints them as TSC
 * labels. The constructor reads system config, opens Redis database 14, picks the label templates
 * and remembers the current job counter. Action then polls the PrintBarCode hash every 500 ms;
 * whenever its num field differs from the remembered value, it deserializes the content field into
 * PrinterModel records and prints each one. PrinterBarCode fills the shared template objects in
 * place before printing, and it adds an error label when any weighing record is flagged.
 * Redis_Printer writes a sample job into the same hash using the same num and content fields.
 */
using ComponentParts;
using ControllerModel;
using FormSystem.BLL;
using FormSystem.Common;
using Printer.Common;
using RedisService;
using RedisService.Redis;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Printer
{
    /// <summary>
    /// MEF exports this class as an IActionCompose under the name Printer, and MEF builds it
    /// through the importing constructor.
    /// </summary>
    [Export(typeof(IActionCompose))]
    [ExportMetadata("name", "Printer")]
    public class Printer : IActionCompose
    {
        /// <summary>
        /// Supplies both label templates, loaded by name in the constructor.
        /// </summary>
        PrinterSetting printerSetting;
        /// <summary>
        /// Templates are shared, mutable objects: each print overwrites their Content, Code and
        /// Text fields, so any field that the current job does not set keeps the value from the
        /// previous job.
        /// </summary>
        PrintBarcode printBarcode;
        PrintBarcode printErrorBarcode;
        Dictionary<string, string> _systemConfig;
        Dictionary<string, Hashtable> _languageDic;

        /// <summary>
        /// Redis database 14, which holds the PrintBarCode hash with its num, content and isPrint
        /// fields.
        /// </summary>
        RedisDatabaseEx redisDb14;
        /// <summary>
        /// Used only to look up the extra 2D barcode details for a work order and batch.
        /// </summary>
        B_WeighingRecord b_WeighingRecord;

        string ShowLongDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        string ShowDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Holds the last num value seen. Because the constructor sets it from Redis, jobs queued
        /// before startup are not printed, and only later changes are.
        /// </summary>
        string redisNum = "0";

        /// <summary>
        /// Leaves every field unset, so Action polls without printing and never sets isPrint.
        /// </summary>
        public Printer()
        {

        }
        /// <summary>
        /// Every failure below is logged and leaves the later fields unset. For example, a missing
        /// CreateBarcode key throws before printBarcode is assigned, so Action never prints.
        /// </summary>
        [ImportingConstructor]
        public Printer([Import("SystemConfig")] Dictionary<string, string> systemConfig, [Import("Languages")] 
        Dictionary<string, Hashtable> languages)
        {
            try
            {
                _systemConfig = systemConfig;
                _languageDic = languages;

                // Without both Redis keys the constructor returns early with no templates, and the
                // part stays idle.
                if (!_systemConfig.ContainsKey("RedisConns") || !_systemConfig.ContainsKey("RedisIP"))
                {
                    Log.GetIns().WriteReadmeLog(new ArrayList { "获取不到Redis连接地址" }, Log.LogType.DEV_LOG, "Printer");
                    return;
                }
                if (redisDb14 == null)
                {
                    // Connects on the fixed port 6379 and then selects database 14.
                    RedisServer redis = new RedisServer(_systemConfig["RedisConns"], _systemConfig["RedisIP"], 6379);
                    redisDb14 = redis.GetDataBase(14);
                }
                // Loads the 2D template only when CreateBarcode is Y and the upper-cased
                // FactoryCode equals FactoryCode2DBarcode. PrinterBarCode repeats this same test.
                // The error template is the same in both cases.
                if (_systemConfig["CreateBarcode"] == "Y" && _systemConfig["FactoryCode"].ToUpper() == Veltevex.FactoryCode2DBarcode)
                    printerSetting = new PrinterSetting("Scale012DBarcode", "Scale01Error");
                else
                    printerSetting = new PrinterSetting("Scale01", "Scale01Error");
                if (printBarcode == null) printBarcode = printerSetting.printBarcode;

                if (printErrorBarcode == null) printErrorBarcode = printerSetting.printErrorBarcode;

                // Takes a snapshot of the job counter, so the poll loop only reacts to later
                // changes.
                redisNum = (string)redisDb14.RedisDatabase.HashGet("PrintBarCode", "num");
                b_WeighingRecord = new B_WeighingRecord(_systemConfig["connstring"], _systemConfig["DBIP"]);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.DEV_LOG);
            }
        }

        /// <summary>
        /// Starts the background poll and then sets isPrint, returning without waiting for the
        /// task.
        /// </summary>
        public override void Action()
        {
            try
            {
                // The poll loop runs on its own task and never ends; an exception inside one poll
                // is logged and polling goes on, while the catch below only covers starting it.
                var tk = new Task(
                 new Action(() =>
                 {
                     while (true)
                     {
                         try
                         {
                         // With no template the loop still wakes every 500 ms but never reads
                         // Redis.
                         if (printBarcode != null)
                         {
                             string r14_new_num = (string)redisDb14.RedisDatabase.HashGet("PrintBarCode", "num");
                             // Any difference triggers a print, not only an increase; for example,
                             // num moving from 7 to 8 or being reset to 1 both count. redisNum is
                             // updated before content is read, so a job that fails to parse or
                             // print is not retried.
                             if (r14_new_num != redisNum)
                             {
                                 redisNum = r14_new_num;

                                 string r14_printerContent = (string)redisDb14.RedisDatabase.HashGet("PrintBarCode", "content");
                                 if (!string.IsNullOrEmpty(r14_printerContent))
                                 {
                                     // content is a JSON array of PrinterModel. PrinterBarCode
                                     // catches its own exceptions, so one failing model does not
                                     // stop the rest of the list.
                                     List<PrinterModel> lisPrinterModels = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PrinterModel>>(r14_printerContent);
                                     for (int i = 0; i < lisPrinterModels.Count(); i++)
                                     {
                                         PrinterBarCode(lisPrinterModels[i]);
                                     }
                                 }
                             }
                         }
                         }
                         catch (Exception ex)
                         {
                             Log.GetIns().WriteErrorLog(ex, Log.LogType.DEV_LOG);
                         }
                         // Pauses after every poll, including after an error, so a persistent
                         // failure is logged twice a second.
                         System.Threading.Thread.Sleep(500);
                     }

                 })
                 );
                tk.Start();
                // The engine (004) queues its finished batches only while isPrint is Y: this part reads
                // the queue from now on.
                if (printBarcode != null)
                    redisDb14.RedisDatabase.HashSet("PrintBarCode", "isPrint", "Y", When.Always);

            }
            catch (Exception e)
            {
                Log.GetIns().WriteReadmeLog(new ArrayList { e.Message }, Log.LogType.DEV_LOG, "Printer");
            }
        }

        /// <summary>
        /// Fills the main template's text words, its 1D codes and, in 2D mode, its 2D codes, then
        /// prints it, and prints the error label if any record has a nonzero IsError. A null model
        /// prints nothing.
        /// </summary>
        public void PrinterBarCode(PrinterModel printerModel)
        {
            try
            {
                if (printerModel == null) return;

                if (printBarcode.printWords != null)
                {
                    foreach (PrintWord word in printBarcode.printWords)
                    {
                        string text = word.Text;
                        // The translated Text becomes the label prefix, and each case appends its
                        // value, so Content is prefix plus value.
                        string wordByCode = GetWordByCode(text);
                        string value = wordByCode;
                        switch (word.Key)
                        {
                            case "WorkCommand":
                                word.Content = value + printerModel.WorkOrderNo;
                                break;
                            case "Batch":
                                word.Content = value + printerModel.CurrentBatch;
                                break;
                            case "FormulaName":
                                word.Content = value + printerModel.FormulaNo;
                                break;
                            case "MaterialPackageWeight":
                                double totalWeight = 0;
                                // Adds WeighingValue over both record lists, times 1000, and a
                                // null list counts as 0. For example, inside values 1.5 and 2 with
                                // an outside value 0.5 give 3500 + 500, which prints as 4000 g.
                                totalWeight = ((printerModel.listWeighingRecordModels == null) ? 0 : printerModel.listWeighingRecordModels.Sum(av => (double)av.WeighingValue) * 1000) + ((printerModel.listOutsideWeighingRecordModels == null) ? 0 : printerModel.listOutsideWeighingRecordModels.Sum(av => (double)av.WeighingValue) * 1000); ;
                                word.Content = value + totalWeight + " g";
                                break;
                            case "MachineName":
                                word.Content = value + _systemConfig["MachineID"];
                                break;
                            case "WeighingTime":
                                // An empty WeighingTime falls back to the current time.
                                word.Content = value + (string.IsNullOrEmpty(printerModel.WeighingTime) 
                                    ? DateTime.Now.ToString(ShowLongDateTimeFormat)
                                    : printerModel.WeighingTime);
                                break;
                            case "EffectiveTime":
                                // Always seven days after printing, shown as a date only.
                                word.Content = value + DateTime.Now.AddDays(7).ToString(ShowDateFormat);
                                break;
                            case "Barcode":
                                // The barcode text appears only in 2D mode and is blanked
                                // otherwise.
                                if (_systemConfig["CreateBarcode"] == "Y" && _systemConfig["FactoryCode"].ToUpper() == Veltevex.FactoryCode2DBarcode)
                                {
                                    word.Content = value + printerModel.Barcode;
                                }
                                else
                                {
                                    word.Content = string.Empty;
                                }
                                break;
                        }

                    }
                }
                if (printBarcode.printCodes != null)
                {
                    // Every 1D code receives the model's barcode, but TSCBarcodePrint uses them
                    // only when there are no 2D codes.
                    printBarcode.printCodes.ForEach(b => b.Code = printerModel.Barcode);
                }

                if (_systemConfig["CreateBarcode"] == "Y" && _systemConfig["FactoryCode"].ToUpper() == Veltevex.FactoryCode2DBarcode)
                {
                    // Both 2D lists must be non-empty; otherwise the 2D codes keep the Code from
                    // the previous job.
                    if (printBarcode.print2DCodeTypes != null && printBarcode.print2DCodes != null && printBarcode.print2DCodeTypes.Count > 0 && printBarcode.print2DCodes.Count>0)
                    {
                        // Keyed by WorkOrderNo and Batch. If no row is found, the method returns
                        // before printing, so neither the main nor the error label is printed for
                        // this model.
                        DataTable printData = b_WeighingRecord.GetPrint2DBarcode(printerModel.WorkOrderNo, printerModel.Batch);
                        if (printData.Rows.Count <= 0)
                            return;
                        DataRow drPrintData = printData.Rows[0];
                        // Only valid types are filled, in ascending Order, and their Text is set
                        // in place on the template.
                        foreach (Print2DCodeType barcode in printBarcode.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order))
                        {
                            switch (barcode.Type)
                            {
                                case "CompletionBarcode":
                                    barcode.Text = printerModel.Barcode;
                                    break;
                                case "ProductNo":
                                    barcode.Text = drPrintData["ProductNo"].ToString();
                                    break;
                                case "CusWorkOrderNo":
                                    barcode.Text = drPrintData["CusWorkOrderNo"].ToString();
                                    break;
                                case "WorkOrderNo":
                                    barcode.Text = printerModel.WorkOrderNo;
                                    break;
                                case "Batch":
                                    barcode.Text = printerModel.CurrentBatch.ToString();
                                    break;
                                case "FormulaCode":
                                    barcode.Text = printerModel.FormulaNo;
                                    break;
                                case "FormulaName":
                                    barcode.Text = drPrintData["FormulaName"].ToString();
                                    break;
                                case "PartClass":
                                    barcode.Text = "2";
                                    break;
                                case "WeighingWeight":
                                    // Unlike the text field, this sums only the inside records and
                                    // leaves out listOutsideWeighingRecordModels.
                                    barcode.Text = ((printerModel.listWeighingRecordModels == null) ? 0 : printerModel.listWeighingRecordModels.Sum(av => (double)av.WeighingValue) * 1000).ToString();
                                    break;
                                case "Unit":
                                    barcode.Text = "g";
                                    break;
                                case "WeighingTime":
                                    // The time is formatted with the template's own Format string.
                                    barcode.Text = DateTime.Now.ToString(barcode.Format);
                                    break;
                                case "ExDate":
                                    // The day count comes from config; a missing or non-numeric
                                    // value throws, which is logged and stops this label from
                                    // printing.
                                    barcode.Text = DateTime.Now.AddDays(Convert.ToDouble(_systemConfig["CompletedBarcodeExDateAddDays"])).ToString(barcode.Format);
                                    break;
                                case "MachineNo":
                                    barcode.Text = _systemConfig["MachineID"];
                                    break;
                                case "Retain1":
                                    barcode.Text = string.Empty;
                                    break;
                                case "Retain2":
                                    barcode.Text = string.Empty;
                                    break;
                                case "Retain3":
                                    barcode.Text = string.Empty;
                                    break;
                                // Unknown types keep their previous Text.
                                default:
                                    break;
                            }
                        }
                        // Every 2D code gets the same comma-joined Text of the valid types in
                        // Order. For example, CompletionBarcode B1, WorkOrderNo W1 and Unit g give
                        // B1,W1,g.
                        printBarcode.print2DCodes.ForEach(b => b.Code = string.Join(",", (from barcode in printBarcode.print2DCodeTypes.Where(ww => ww.ValidFlag).OrderBy(order => order.Order)
                                                                                          select barcode.Text).Select(barcode1 => barcode1)));
                    }

                }


                // The main label is printed before the error label.
                printBarcode.TSCBarcodePrint();
                if (printerModel.listWeighingRecordModels != null)
                {
                    // Any nonzero IsError triggers the error label, not only the values 1 and 2.
                    if (printerModel.listWeighingRecordModels.Where(err => err.IsError != 0).Count() > 0)
                    {
                        PrintErrorBarcode(printerModel);
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteReadmeLog(new ArrayList { e.Message }, Log.LogType.DEV_LOG, "Printer");
            }
        }

        /// <summary>
        /// Fills the error template from the model and prints it; errors are logged, not thrown.
        /// </summary>
        private void PrintErrorBarcode(PrinterModel printerModel)
        {
            try
            {
                if (printErrorBarcode.printWords != null)
                {
                    // Clears every word first, so only fields set for this model show up on the
                    // label.
                    printErrorBarcode.printWords.ForEach(c => c.Content = "");
                    if (printerModel.listWeighingRecordModels != null)
                    {
                        PrintWord word = printErrorBarcode.printWords.Where(name => name.Key == "WorkCommand").FirstOrDefault();
                        if (word != null)
                        {
                            string text = GetWordByCode(word.Text);
                            word.Content = text + printerModel.WorkOrderNo;
                        }
                        word = printErrorBarcode.printWords.Where(name => name.Key == "Batch").FirstOrDefault();
                        if (word != null)
                        {
                            string text = GetWordByCode(word.Text);
                            word.Content = text + printerModel.CurrentBatch;
                        }
                        word = printErrorBarcode.printWords.Where(name => name.Key == "RowError").FirstOrDefault();
                        if (word != null)
                        {
                            // A record with IsError 1, taken in list order, takes precedence and
                            // is shown in parentheses. Otherwise the IsError 2 record with the
                            // lowest ChannelNo_Sort is shown in brackets. For example, channel 3
                            // with value 0.02 shows as (3)20 g. If neither exists, the field stays
                            // empty.
                            WeighingRecordModel errModel = printerModel.listWeighingRecordModels.Where(pe => pe.IsError == 1).FirstOrDefault();
                            WeighingRecordModel weModel = printerModel.listWeighingRecordModels.Where(pe => pe.IsError == 2).OrderBy(b => b.ChannelNo_Sort).FirstOrDefault();
                            if (errModel != null)
                            {
                                word.Content = "(" + errModel.ChannelNo_Sort + ")" + (double)(errModel.WeighingValue * 1000) + " g";
                            }
                            else if (weModel != null)
                            {
                                word.Content = "[" + weModel.ChannelNo_Sort + "]" + (double)(weModel.WeighingValue * 1000) + " g";
                            }
                        }

                        // Places IsError 2 records that have a nonzero SetValue, sorted by
                        // channel, into keys Row{row}_{column}, four per row over rows 1 to 5. For
                        // example, the sixth such record goes to Row2_2. Records after the
                        // twentieth are skipped, and a missing key skips that slot but still
                        // advances.
                        int row = 1, column = 1;
                        foreach (WeighingRecordModel model in printerModel.listWeighingRecordModels.Where(w => w.SetValue != 0).OrderBy(cns => cns.ChannelNo_Sort))
                        {
                            if (model.IsError == 2)
                            {
                                if (row >= 1 && row <= 5)
                                {
                                    if (column >= 1 && column <= 3)
                                    {
                                        word = printErrorBarcode.printWords.Where(name => name.Key == "Row" + row + "_" + column).FirstOrDefault();
                                        if (word != null)
                                        {
                                            // These slots always show 0 g, whatever the record's
                                            // weight is.
                                            word.Content = "[" + model.ChannelNo_Sort + "]0 g";
                                        }
                                        column++;
                                        continue;
                                    }
                                    if (column == 4)
                                    {
                                        word = printErrorBarcode.printWords.Where(name => name.Key == "Row" + row + "_" + column).FirstOrDefault();
                                        if (word != null)
                                        {
                                            word.Content = "[" + model.ChannelNo_Sort + "]0 g";
                                        }
                                        column = 1;
                                        row++;
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
                // The error label prints even if no word was filled in.
                printErrorBarcode.TSCBarcodePrint();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.DEV_LOG);
            }
        }

        /// <summary>
        /// Looks up wordCode in the language table selected by the config Language. It returns
        /// wordCode itself when the dictionary is empty, the language is absent, or the key is
        /// missing or null, and it returns an empty string on an exception such as a missing
        /// Language config key.
        /// </summary>
        public string GetWordByCode(string wordCode)
        {
            try
            {
                if (_languageDic != null && _languageDic.Count > 0)
                {
                    if (_languageDic.ContainsKey(_systemConfig["Language"]))
                    {
                        Hashtable language = _languageDic[_systemConfig["Language"]];
                        if (language != null && language.Count > 0)
                        {
                            if (language.ContainsKey(wordCode) && language[wordCode] != null)
                                return language[wordCode].ToString();
                            else
                                return wordCode;
                        }
                    }
                }
                return wordCode;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteReadmeLog(new ArrayList { e.Message }, Log.LogType.DEV_LOG, "Printer");
                return string.Empty;
            }

        }

        /// <summary>
        /// Builds one sample job with channels 1 to 5, weights 10 to 14 and no errors, whose label
        /// weight traces to 60 × 1000, that is 60000 g. It then bumps num and writes content so the
        /// poll loop picks the job up.
        /// </summary>
        public void Redis_Printer()
        {
            try
            {
                PrinterModel printerModel = new PrinterModel();
                printerModel.WorkOrderNo = "A11191109001";
                printerModel.FormulaNo = "F00001";
                printerModel.CurrentBatch = 1;
                printerModel.Barcode = "202020020";

                printerModel.listWeighingRecordModels = new List<WeighingRecordModel>();

                for (int i = 0; i < 5; i++)
                {
                    WeighingRecordModel wModel = new WeighingRecordModel();
                    wModel.ChannelNo_Sort = i + 1;
                    wModel.IsError = 0;
                    wModel.WeighingValue = (decimal)(10 + i);
                    printerModel.listWeighingRecordModels.Add(wModel);
                }
                List<PrinterModel> lisPrinterModels = new List<PrinterModel>();
                lisPrinterModels.Add(printerModel);

                string r14_num = (string)redisDb14.RedisDatabase.HashGet("PrintBarCode", "num");
                // An absent counter starts at 1. A non-numeric counter throws, which is logged,
                // and nothing is written.
                if (string.IsNullOrEmpty(r14_num))
                    r14_num = "1";
                else
                    r14_num = (Convert.ToInt32(r14_num) + 1).ToString();
                // num is written before content, and the poll loop reads them in that same order.
                redisDb14.RedisDatabase.HashSet("PrintBarCode", "num", r14_num, When.Always);

                redisDb14.RedisDatabase.HashSet("PrintBarCode", "content",
                                                    Newtonsoft.Json.JsonConvert.SerializeObject(lisPrinterModels), When.Always);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteReadmeLog(new ArrayList { e.Message }, Log.LogType.DEV_LOG, "Printer");
                return;
            }
        }
    }
}
