/*
 * Handles each reading of the "ScanBarcode" Redis group: the constructor subscribes to the group's
 * change event, and each changed device value is trimmed and looked up as a barcode. The database
 * returns candidate bucket rows, and the first row whose BucketNo names one of the given hoppers
 * is booked into stock for the logged-in operator. AddBarcodeComplete is then raised once per
 * booked barcode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using ControllerDAL;
using ControllerLib.Business.Model;
using RedisService.DeviceItem;
using RedisService.Redis;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// Refilling the hoppers by barcode (foolproofing, setting FoolProofing=Y): the scanner's
    /// reading is the device "Barcode" of the ScanBarcode group. A scanned material barcode that is
    /// unused and whose material one of the line's hoppers holds brings its weight into that
    /// hopper's stock and is used up; then AddBarcodeComplete is raised. Any other barcode is
    /// refused (logged).
    /// </summary>
    public class BarcodeScanning
    {
        public delegate void AddBarcodeCompleteEventArgs();

        public event AddBarcodeCompleteEventArgs AddBarcodeComplete;

        private readonly TankShowAttributeModel[] TankShowAttributes;
        private readonly MaterialAndBucket materialAndBucket;
        private readonly RedisGroup scanGroup;
        private readonly string operatorID;

        public BarcodeScanning(TankShowAttributeModel[] TankShowAttributes, RedisDatabaseEx redisDbEx, Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser, DeviceService deviceService)
        {
            this.TankShowAttributes = TankShowAttributes;
            // The connection string is built by filling connstring's placeholders with DBIP and
            // 15; if either key is missing, the parameterless MaterialAndBucket is used.
            this.materialAndBucket = systemConfig.ContainsKey("connstring") && systemConfig.ContainsKey("DBIP")
                ? new MaterialAndBucket(string.Format(systemConfig["connstring"], systemConfig["DBIP"], 15)) : new MaterialAndBucket();
            // With no login, or no UserName in it, stock is booked with an empty operator.
            this.operatorID = loginUser != null && loginUser.ContainsKey("UserName") ? loginUser["UserName"] : "";
            Group group = deviceService.Groups.FirstOrDefault(g => g.Name == "ScanBarcode");
            this.scanGroup = redisDbEx.CreateGroup(group.Devices.Where(d => d.Name == "Barcode").ToList(), true, "ScanBarcode");
            this.scanGroup.DataChanged += ScanGroup_DataChanged;
        }

        private void ScanGroup_DataChanged(List<Device> ItemValues, object requestHandle)
        {
            foreach (Device device in ItemValues)
            {
                // The try is inside the loop, so a failing barcode is logged and the rest of the
                // readings in the same change are still handled.
                try
                {
                    string barcode = device.Value.Trim();
                    // TankNo is written with two digits: hopper 3 matches a BucketNo of "NO.03"
                    // and hopper 12 matches "NO.12".
                    DataRow row = materialAndBucket.GetBarcodeBucket(barcode).AsEnumerable()
                        .FirstOrDefault(r => TankShowAttributes.Any(t => string.Format("NO.{0:00}", t.TankNo) == r["BucketNo"].ToString()));
                    if (row == null)
                    {
                        Log.GetIns().WriteReadmeLog(new System.Collections.ArrayList { "条码不可入料:" + barcode }, Log.LogType.CreateMaterialBarcode, "Barcode");
                        continue;
                    }
                    // A LotNo value that is not a string, such as DBNull, is passed as null.
                    materialAndBucket.AddBarcodeStock(barcode, row["MaterialNo"].ToString(), row["BucketNo"].ToString(),
                        System.Convert.ToDecimal(row["UnitBarcodeWeight"]), row["LotNo"] as string, operatorID);
                    AddBarcodeComplete?.Invoke();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.CreateMaterialBarcode);
                }
            }
        }
    }
}
