/*
 * Polls Redis and fills the station models each cycle with frequency, weight and status flags, and
 * flags a frequency feed as abnormal when its timestamp lags a shared clock value. It watches
 * change counters in the db14 hash store to reload work orders, bucket materials and bucket stock,
 * queues completion labels for printing, and records alarms on a background worker. Calibration
 * shares SystemState.CalibratingScaleNO and the CalibratingScale flag. A run sets the scale number
 * to 1, CalibratingConveyor waits for the inputs to settle before firing a handshake,
 * ConveyorHandShakeComplete either selects a scale head or reads a weight, and CalibratingJudge
 * moves to the next scale or saves at the last one.
 */
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using ControllerModel;
using Common;
using ControllerDAL;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ControllerLib.Business.Component;

namespace ControllerLib.Business.Component
{
    public partial class Stations
    {
		/// <summary>
		/// Copies live values from redisTIEx and redisDbEx into every station not marked
		/// EmptyScale, then into the total-check station. A missing hash value is read as "0". A
		/// non-numeric value throws, and because the catch wraps the whole method, the stations
		/// after it keep last cycle's values.
		/// </summary>
		private void GetGroupSetStation()
		{
			try
			{
				if (StationParameters != null)
				{
					foreach (StationParameter item in StationParameters)
					{
						if (!item.EmptyScale)
						{
							// Integer division by 100 drops the fraction: a raw "2550" gives 25,
							// and "99" gives 0.
							item.Frequency = int.Parse(redisTIEx.GetHashValue("HI_" + item.Number + "_HZ", "Value") ?? "0") / 100;
							item.ReadStationAttribute.Frequency = item.Frequency;
							// WriteFlag is true only for the exact string "1"; a missing value or
							// any other text gives false.
							item.ReadStationAttribute.WriteFlag = (redisTIEx.GetHashValue("HI_" + item.Number + "_HZ", "WriteFlag") ?? "0") == "1" ? true : false;
							// The raw value is in tenths: "1234" becomes 123.4. The ToString and
							// Parse round trip turns the double into text and back.
							item.Weight = double.Parse((int.Parse(redisTIEx.GetHashValue("HT_" + item.Number + "_12", "Value") ?? "0") / 10.00).ToString());
							// Uses a 1000 ms limit between the feed's TimeBase and the clock
							// value.
							item.WriteStationAttribute.FrequencyCommunicationAnomaly = GetFrequencyCommunicationAbnormal(item.Number, 1000);
							// Each device maps by name to one flag. A flag is true only when that
							// device's hash Value is exactly "1", and names not listed leave every
							// flag unchanged.
							foreach (Device tmpDev in item.Devices)
							{
								switch (tmpDev.Name)
								{
									case "Tablesteady":
										item.Steady = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
										break;
									case "ReviewOverproof":
										item.ReadStationAttribute.ReweighingOverproof = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
										break;
									case "MotorOverload":
										item.ReadStationAttribute.MotorOverload = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
										break;
									case "ScaleAbnormal":
										item.ReadStationAttribute.ScaleAbnormal = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
										break;
									case "FrequencyCommunicationAnomaly":
										item.ReadStationAttribute.FrequencyCommunicationAnomaly = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
										break;
								}
							}
						}
					}

					// The total-check station gets only its weight and two flags, and only while
					// MachineAttribute.TotalCheck is on.
					if (MachineAttribute.TotalCheck && TotalCheckStationParameter != null)
					{
						TotalCheckStationParameter.Weight = double.Parse((int.Parse(redisTIEx.GetHashValue("HT_" + TotalCheckStationParameter.Number + "_12", "Value") ?? "0") / 10.00).ToString());
						foreach (Device tmpDev in TotalCheckStationParameter.Devices)
						{
							switch (tmpDev.Name)
							{
								case "Tablesteady":
									TotalCheckStationParameter.Steady = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
									break;
								case "ReviewOverproof":
									TotalCheckStationParameter.ReadStationAttribute.ReweighingOverproof = (redisDbEx.GetHashValue("H" + tmpDev.Key, "Value") == "1");
									break;
							}
						}

					}
				}
			}
			catch (Exception ee)
			{
				Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 取得某称台频率通讯异常信息(放料异常)
		/// </summary>
		/// <param name="Number">称台编号</param>
		/// <param name="TimeOut">超时时间，毫秒</param>
		/// <returns>显示状态，true：显示异常，false：通讯正常，隐藏</returns>
		public bool GetFrequencyCommunicationAbnormal(int Number,int TimeOut)
		{
			try
			{
				// Accepts only unsigned digit strings, so signs, decimals and blanks send the
				// method down the abnormal path.
				Regex IsNum = new Regex("^[0-9]+$");
				string frequencyTime = redisTIEx.GetHashValue("HI_" + Number + "_HZ", "TimeBase");
				// HT001 is used as the current time and must be in the same unit as TimeBase for
				// the subtraction to mean milliseconds.
				string currentTime = redisTIEx.GetStringValue("HT001");
				
				if(!string.IsNullOrWhiteSpace(frequencyTime) && !string.IsNullOrWhiteSpace(currentTime))
				{
					if (IsNum.Match(frequencyTime.Trim()).Success && IsNum.Match(currentTime.Trim()).Success)
					{
						// Example: clock 5000 and TimeBase 3800 differ by 1200, which is over
						// 1000, so the feed is abnormal. A difference of exactly 1000 counts as
						// normal.
						if(long.Parse(currentTime) - long.Parse(frequencyTime) > TimeOut)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						// Either value being non-numeric is reported as abnormal rather than
						// normal.
						return true;
					}
				}
				else
				{
					// A missing or blank timestamp also shows as abnormal.
					return true;
				}
			}
			catch(Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
				// A parse failure, such as a digit string too long for a long, also reports
				// abnormal.
				return true;
			}
		}

		
		private void GetGroupSetPCAlarm()
		{
			try
			{
				if (GPCAlarms != null)
				{
					double num = (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
					
					foreach (Device device in GPCAlarms.Devices)
					{
						string name = device.Name;
						#region 声光报警
						// Only the device named "Light" is read, and it sets PCReadLight when its
						// Value is exactly "1".
						if (name == "Light")
						{
							AlarmMsg.PCReadLight = (redisDbEx.GetHashValue("H" + device.Key, "Value") == "1");
						}
						#endregion
					}
				}
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		#region 工单和料桶
		/// <summary>
		/// 工单与编码监听线程
		/// </summary>
		/// <param name="obj"></param>
		private void WorkThread(Object obj)
		{
			try
			{
				// Runs the three refresh checks in a fixed order every 500 ms. Each check catches
				// its own errors, so the loop ends only if something outside them throws, for
				// example an interrupted sleep. After that, polling stops for good.
				while (true)
				{
					WorkOrderThread();

					Redis_MaterialAndBucket();

					Redis_BucketStock();

					Thread.Sleep(500);
				}
			}
			catch(Exception ee)
			{
				Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 工单刷新线程
		/// </summary>
		private void WorkOrderThread()
		{
			try
			{
                // The hash field acts as a change counter, and the list is reloaded only when it
                // differs from the last value seen.
                string Num = redisDb14.GetHashValue("RefreshWorkOrderList", "RefreshWorkOrderList");
                if (Num != WOnum)
                {
                    // The counter is stored before the reload, so a reload that throws is not
                    // retried until the counter changes again.
                    WOnum = Num;
                    UpdateWorkOrder();
                }
            }
			catch (Exception ee)
			{
				Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 工单与编码监听线程
		/// </summary>
		public void UpdateWorkOrder()
		{
			try
			{
				DataTable dt = dboWorkOrder.GetWorkOrderList(2, 6);
				// Row i fills slot i. Every slot is cleared first, so slots past the row count
				// show state "0" with empty text, and rows past the slot count are ignored.
				for (int i = 0; i < ScheduleModels.Length; i++)
				{
					ScheduleModels[i].OrderState = "0";
					ScheduleModels[i].FormulaNo = "";
					ScheduleModels[i].WorkOrderNo = "";
					ScheduleModels[i].Batch = "";
					if (dt.Rows.Count > i)
					{
						ScheduleModels[i].OrderState = dt.Rows[i]["OrderState"].ToString();
						// ShowFormulaName chooses whether the display uses the formula's name
						// column or its code column.
						if (ShowFormulaName)
						{
							ScheduleModels[i].FormulaNo = dt.Rows[i]["FormulaName"].ToString();
						}
						else
						{
							ScheduleModels[i].FormulaNo = dt.Rows[i]["FormulaCode"].ToString();
						}
						ScheduleModels[i].WorkOrderNo = dt.Rows[i]["WorkOrderNo"].ToString();
						ScheduleModels[i].Batch = dt.Rows[i]["BatchNum"].ToString();
					}
				}
			}
			catch (Exception ee)
			{
				Log.GetIns().WriteErrorLog(ee, Log.LogType.Fault);
			}
		}

		/// <summary>
		/// 料桶物料数据监听线程
		/// </summary>
		public void Redis_MaterialAndBucket()
		{
			try
			{
                // Uses the same change-counter pattern as WorkOrderThread, with MABnum holding the
                // last value seen.
                string Num = redisDb14.GetHashValue("MaterialAndBucket", "MaterialAndBucket");
                if (Num != MABnum)
                {
                    MABnum = Num;
                    DataSet ds = MaterialAndBucket.GetMaterialBuckets();
                    for (int i = 0; i < TankShowAttributes.Length; i++)
                    {
                        TankShowAttributeModel TSAM = TankShowAttributes[i];
                        // Builds the bucket key with at least two digits: tank 3 becomes "NO.03",
                        // 12 becomes "NO.12" and 123 becomes "NO.123".
                        string TankNo = string.Format("NO.{0:00}", TSAM.TankNo);
                        if (ShowPartName)
                        {
                            // FirstOrDefault leaves MaterialNo null when no bucket row matches the
                            // key.
                            TSAM.MaterialNo = ds.Tables[0].AsEnumerable().Where(w => w.Field<string>("BucketNo") == TankNo).Select(s => s.Field<string>("PartName")).FirstOrDefault();
                        }
                        else
                        {
                            TSAM.MaterialNo = ds.Tables[0].AsEnumerable().Where(w => w.Field<string>("BucketNo") == TankNo).Select(s => s.Field<string>("PartNo")).FirstOrDefault();
                        }
                    }
                }
            }
			catch (Exception ee)
			{
				Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 料桶重量监听线程
		/// </summary>
		public void Redis_BucketStock()
		{
            try
            {
                // Watches a separate field of the same hash, so stock can refresh without
                // reloading materials.
                string Num = redisDb14.GetHashValue("MaterialAndBucket", "BucketStock");
                if (Num != BSnum)
                {
                    BSnum = Num;
                    UpdateBucketsQty();
                }
            }
            catch (Exception ee)
            {
                Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
            }
        }

		/// <summary>
		/// 料桶库存 
		/// </summary>
		private void UpdateBucketsQty()
        {
            try
            {
                bool LLight = false;
                // The low-stock check runs only when the FoolProofing setting is exactly "Y".
                bool FoolProofing = (systemConfig.ContainsKey("FoolProofing") && systemConfig["FoolProofing"] == "Y");//空桶防呆是否开启
                decimal BucketLowGaugeValue = 0;//料桶库存不足的报警值
                // Only plain non-negative numbers such as "5" or "2.5" are accepted. Anything else
                // leaves the limit at 0, which flags only quantities below zero.
                if (systemConfig.ContainsKey("BucketLowGaugeValue") && !string.IsNullOrWhiteSpace(systemConfig["BucketLowGaugeValue"]) && Regex.IsMatch(systemConfig["BucketLowGaugeValue"], @"^\d+(\.\d+)?$"))
                {
                    BucketLowGaugeValue = decimal.Parse(systemConfig["BucketLowGaugeValue"]);
                }
                DataSet ds = MaterialAndBucket.GetBucketsQty();
                for (int i = 0; i < TankShowAttributes.Count(); i++)
                {
                    TankShowAttributeModel TSAM = TankShowAttributes[i];
                    string TankNo = string.Format("NO.{0:00}", TSAM.TankNo);
                    // A bucket with no matching row gets the decimal default of 0.
                    decimal Qty = ds.Tables[0].AsEnumerable().Where(w => w.Field<string>("BucketNo") == TankNo).Select(s => s.Field<decimal>("Qty")).FirstOrDefault();
                    // Example: with a limit of 5, a bucket holding 3 is marked low and switches
                    // the shared light on, while a bucket holding 5 is not low.
                    if (FoolProofing && BucketLowGaugeValue > Qty)
                    {
                        TSAM.LowLevel = true;
                        LLight = true;
                    }
                    else
                    {
                        TSAM.LowLevel = false;
                    }
                    if (TSAM.Stock != Qty)
                    {
                        TSAM.Stock = Qty;
                    }
                }
                // Sends one combined state for all buckets: "1" if any bucket was low in this
                // pass, otherwise "0".
                AlarmMsg.LightAlarmsChange(new Device { Value = LLight ? "1" : "0", ClientHandle = 1, Type = "BucketsQty" });
            }
            catch (Exception ee)
            {
                Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
            }
        }
        /// <summary>
        /// 加完原料标注
        /// </summary>
        private void BarcodeScanning_AddBarcodeComplete()
		{
			try
			{
				ArrayList tmpArrayList = new ArrayList();
				tmpArrayList.Add("原料入桶完成,更新界面显示料桶存量");
				new Log().WriteReadmeLog(tmpArrayList, Log.LogType.CreateMaterialBarcode, "Barcode");
				// Recomputes stock at once instead of waiting for the BucketStock counter to
				// change.
				UpdateBucketsQty();
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 打印工单完成标签
		/// </summary>
		/// <param name="model">标签信息</param>
		private void WorkOrderCompletionPrinter(WorkOrderCompletionBarcodeModel model)
		{
			try
			{
				// Printing needs both the local PrintBarcode setting and isPrint set to "Y" in
				// Redis.
				if (PrintBarcode && IsPrint())
				{
					List<WorkOrderCompletionBarcodeModel> list = new List<WorkOrderCompletionBarcodeModel>();
					list.Add(model);
                    string num = redisDb14.GetHashValue("PrintBarCode", "num");
                    if (string.IsNullOrEmpty(num))
                    {
                        num = "1";
                    }
                    else
                    {
                        // The counter cycles from 1 to 255: "7" becomes "8" and "255" wraps to
                        // "1". A non-numeric value throws, and nothing is written.
                        num = (System.Convert.ToInt32(num) + 1) > 255 ? "1" : (System.Convert.ToInt32(num) + 1).ToString();
                    }
                    // The label list is stored as JSON before the counter changes, so the counter
                    // only moves once the new content is in place.
                    redisDb14.UpdateHashValue("PrintBarCode", "content", JsonConvert.SerializeObject(list));
                    redisDb14.UpdateHashValue("PrintBarCode", "num", num);
                }
			}
			catch (Exception ee)
			{
				Log.GetIns().WriteErrorLog(ee, Log.LogType.EveryCycle);
			}
        }

        /// <summary>
        /// Returns true only when isPrint is exactly "Y". A missing client, a missing value or an
        /// error all give false.
        /// </summary>
        private bool IsPrint()
        {
            try
            {
                if (redisDb14 == null)
                {
                    return false;
                }
                var value = redisDb14.GetHashValue("PrintBarCode", "isPrint");
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }

                return value == "Y";
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 添加报警记录，不影响界面执行速度
        /// </summary>
        /// <param name="AlarmItem"></param>
        protected void AddAlarm(Device AlarmItem)
		{
			try
			{
				using (var bk = new BackgroundWorker())
				{
					// The work runs on a background thread, so the caller returns before the
					// database write.
					bk.DoWork += (send, args) =>
					{
						try
						{
							AlarmEnum tmpAlarmEnum = AlarmEnum.None;
							SysAlarmModel SAM = new SysAlarmModel();
							SAM.AlarmMsg = AlarmItem.LanguageCode;
							SAM.WorkOrderNo = "";
							SAM.Batch = 0;
							// ClientHandle ranges of 100 pick the alarm type and group. Within a
							// range, the offset finds the station. For timeout alarms, Each
							// handles share one station: with Each 4, handle 6 gives ceil(1.5) =
							// 2, so StationParameters[1].
							if (AlarmItem.ClientHandle < 100)//超时报警
							{
								SAM.AlarmGroup = "E1";
								tmpAlarmEnum = AlarmEnum.TimeOut;
								var num = (int)Math.Ceiling((double)AlarmItem.ClientHandle / (double)Each);
								// A station is looked up only when its number is no more than the
								// count of non-empty stations.
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num && StationParameters[num - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num - 1].CurrentBatch;
									// StationAlarm follows the alarm value both ways, so a "0"
									// clears it.
									if (AlarmItem.Value == "1")
									{
										StationParameters[num - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num - 1].StationAlarm = false;
									}
								}
							}
							else if (AlarmItem.ClientHandle < 200)//用剩报警
							{
								SAM.AlarmGroup = "E1";
								tmpAlarmEnum = AlarmEnum.MeasuringSurplus;
								// Subtracts the range base of 100 before dividing by Each, exactly
								// as the timeout range does.
								var num2 = (int)Math.Ceiling((double)(AlarmItem.ClientHandle - 100) / (double)Each);
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num2 && StationParameters[num2 - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num2 - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num2 - 1].CurrentBatch;
									if (AlarmItem.Value == "1")
									{
										StationParameters[num2 - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num2 - 1].StationAlarm = false;
									}
								}
							}
							else if (AlarmItem.ClientHandle < 300)//复称超差报警
							{
								SAM.AlarmGroup = "E1";
								tmpAlarmEnum = AlarmEnum.ScaleWeightChecking;
								// In this range and the 300, 400 and 800 ranges, the offset is the
								// station number itself, with no division: handle 203 gives
								// station 3.
								var num3 = AlarmItem.ClientHandle - 200;
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num3 && StationParameters[num3 - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num3 - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num3 - 1].CurrentBatch;
									if (AlarmItem.Value == "1")
									{
										StationParameters[num3 - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num3 - 1].StationAlarm = false;
									}
								}
							}
							else if (AlarmItem.ClientHandle < 400)//电机超载报警
							{
								SAM.AlarmGroup = "E2";
								tmpAlarmEnum = AlarmEnum.MotorOverload;
								var num4 = AlarmItem.ClientHandle - 300;
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num4 && StationParameters[num4 - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num4 - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num4 - 1].CurrentBatch;
									if (AlarmItem.Value == "1")
									{
										StationParameters[num4 - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num4 - 1].StationAlarm = false;
									}
								}
							}
							else if (AlarmItem.ClientHandle < 500)//秤台异常
							{
								SAM.AlarmGroup = "E2";
								tmpAlarmEnum = AlarmEnum.Abnormal;
								var num5 = AlarmItem.ClientHandle - 400;
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num5 && StationParameters[num5 - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num5 - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num5 - 1].CurrentBatch;
									if (AlarmItem.Value == "1")
									{
										StationParameters[num5 - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num5 - 1].StationAlarm = false;
									}
								}
							}
							else if (AlarmItem.ClientHandle < 600)//平稳超时
							{
								SAM.AlarmGroup = "E2";
								// Stable-timeout and low-level alarms carry no station, so
								// WorkOrderNo stays empty and Batch stays 0.
								tmpAlarmEnum = AlarmEnum.StableTimeOut;
							}
							else if (AlarmItem.ClientHandle < 700)//料桶库存低位报警
							{
								SAM.AlarmGroup = "E2";
								tmpAlarmEnum = AlarmEnum.Low_Level;
							}
							else if (AlarmItem.ClientHandle < 800)//浅量
							{
								SAM.AlarmGroup = "E1";
								tmpAlarmEnum = AlarmEnum.SmallAbnormal;
								// Shallow-quantity alarms share stations through Each, like the
								// timeout range.
								var num10 = (int)Math.Ceiling((double)(AlarmItem.ClientHandle - 700) / (double)Each);
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num10 && StationParameters[num10 - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num10 - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num10 - 1].CurrentBatch;
									if (AlarmItem.Value == "1")
									{
										StationParameters[num10 - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num10 - 1].StationAlarm = false;
									}
								}
							}
							else if (AlarmItem.ClientHandle < 900)//放料频率通讯异常
							{
								SAM.AlarmGroup = "E2";
								tmpAlarmEnum = AlarmEnum.FrequencyAbnormalCommunication;
								var num11 = AlarmItem.ClientHandle - 800;
								if (StationParameters.Count<StationParameter>() - EmptyScaleNum >= num11 && StationParameters[num11 - 1] != null)
								{
									SAM.WorkOrderNo = StationParameters[num11 - 1].WorkOrderNo;
									SAM.Batch = StationParameters[num11 - 1].CurrentBatch;
									if (AlarmItem.Value == "1")
									{
										StationParameters[num11 - 1].StationAlarm = true;
									}
									else
									{
										StationParameters[num11 - 1].StationAlarm = false;
									}
								}
							}
							else//其他
							{
								SAM.AlarmGroup = "E2";
								tmpAlarmEnum = AlarmEnum.OtherAlarm;
							}
							// Only raised alarms ("1") are written to the log, with the enum's
							// integer value as the code. A "0" only clears the station flag.
							if (AlarmItem.Value == "1")
							{
								SAM.AlarmCode = ((int)tmpAlarmEnum).ToString();
								dboSysAlarmLog.AddAlarmLog(SAM);
							}
						}
						catch (Exception ex)
						{
							Log.GetIns().WriteErrorLog(ex, Log.LogType.Fault);
						}
					};
					bk.RunWorkerCompleted += (send, args) =>
					{
						bk.Dispose();
					};
					bk.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 校准链条
		/// </summary>
		/// <param name="checkConveyorEnum">进桶类型</param>
		public void CalibratingConveyor(CheckConveyorEnum checkConveyorEnum)
		{
			try
			{
                ArrayList tmpArrayList = new ArrayList();
                tmpArrayList.Add("校准和较秤 链条或进桶判断机台状态，秤台位置,排错感应");
                new Log().WriteReadmeLog(tmpArrayList, Log.LogType.CreateMaterialBarcode, "Station");
                // Commands the up/down, locking and conveyor valves off before waiting for the
                // read-back states to confirm it.
                WriteOutputState.UpDown = false;
				WriteOutputState.DebugLockingValve = false;
				WriteOutputState.ConveyerValve = false;
				using (var bk = new BackgroundWorker())
				{
					bk.DoWork += (send, args) =>
					{
						// Polls every 20 ms. The wait ends once decline and pass are confirmed,
						// all three sensors are clear, and all three read-back outputs are off.
						while (!InputState.DeclineConfirm || InputState.DebugHeapSensor || InputState.DebugLockingSensor || InputState.OutputBarrelHeapSensor || !InputState.DebugPassConfirm || OutputState.ConveyerValve || OutputState.DebugLockingValve || OutputState.UpDown)
						{
							if (bk.CancellationPending)
							{
								args.Cancel = true;
								return;
							}
							//中断连接自动化
							if (SystemState.AM)
							{
								return;
							}
							Thread.Sleep(20);
						}
					};
					bk.RunWorkerCompleted += (send, args) =>
					{
						//中断连接
						if (SystemState.AM)
						{
							return;
						}
						// The enum chooses which handshake to start. Each is started with
						// DeviceAction(0).
						switch (checkConveyorEnum)
						{
							case CheckConveyorEnum.Conveyor:
								ConveyorHandShake.DeviceAction(0);
								break;
							case CheckConveyorEnum.FirstIntoBarrel:
								FirstIntoBarrelHandShake.DeviceAction(0);
								break;
							case CheckConveyorEnum.IntoBarrel:
								IntoBarrelHandShake.DeviceAction(0);
								break;
						}
						bk.Dispose();
					};
					bk.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 校准
		/// </summary>
		public void CalibrationRun()
		{
			try
			{
				// Calibration mode: CalibratingScale is false, so ConveyorHandShakeComplete reads
				// weights, and results go to calibrationModels.
				SystemState.CalibratingStartTime = DateTime.Now;
				calibrationModels.Clear();
				SystemState.CalibratingScale = false;
				SystemState.CalibratingScaleNO = 1;
				CalibratingConveyor(CheckConveyorEnum.FirstIntoBarrel);
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 标准
		/// </summary>
		public void CalibratingRun()
		{
			try
			{
				// Span mode: CalibratingScale is true, so ConveyorHandShakeComplete selects scale
				// heads, and results go to calibratingModels.
				SystemState.CalibratingStartTime = DateTime.Now;
				calibratingModels.Clear();
				SystemState.CalibratingScale = true;
				SystemState.CalibratingScaleNO = 1;
				CalibratingConveyor(CheckConveyorEnum.FirstIntoBarrel);
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 获取物料投入值
		/// </summary>
		private void CalibrationGetWeight()
		{
			try
			{
				// Writes only the GroupZero devices numbered up to the non-empty station count:
				// with Number 10 and EmptyScaleNum 2, handles 1 to 8.
				GroupZero.AsyncWrite(GroupZero.Devices.Where(c => c.ClientHandle <= (Number - EmptyScaleNum)).ToList());
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 记录标定值，标定下一步
		/// </summary>
		public void CalibratingWeigh()
		{
			try
			{
				// The flag decides which result list gets the reading for the current scale. Both
				// branches then call GroupDown2(true).
				if (SystemState.CalibratingScale)
				{
					// A scale number larger than the station count records nothing, but GroupDown2
					// still runs.
					if (StationParameters.Count() >= SystemState.CalibratingScaleNO)
					{
						calibratingModels.Add(new CalibratingModel
						{
							ScaleNO = SystemState.CalibratingScaleNO,
							ActualValue = StationParameters[SystemState.CalibratingScaleNO - 1].ActualWeight,
							SetValue = SystemState.CalibratingValue,
							Tolerance = SystemState.Tolerance,
							StartTime = SystemState.CalibratingStartTime,
							EndTime = DateTime.Now,
						});
					}
					GroupDown2(true);
				}
				else
				{
					if (StationParameters.Count() >= SystemState.CalibratingScaleNO)
					{
						calibrationModels.Add(new CalibratingModel
						{
							ScaleNO = SystemState.CalibratingScaleNO,
							ActualValue = StationParameters[SystemState.CalibratingScaleNO - 1].ActualWeight,
							SetValue = SystemState.CalibratingValue,
							Tolerance = SystemState.Tolerance,
							StartTime = SystemState.CalibratingStartTime,
							EndTime = DateTime.Now,
						});
					}
					GroupDown2(true);
				}
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 判断标定进度
		/// </summary>
		public void CalibratingJudge()
		{
			try
			{
				// Example with Number 6: scale 5 moves to 6 and the conveyor advances. At 6 the
				// number resets to 0 and results are saved. A value of 0 or above Number does
				// nothing.
				if (SystemState.CalibratingScaleNO > 0 && SystemState.CalibratingScaleNO < Number)
				{
					SystemState.CalibratingScaleNO++;
					CalibratingConveyor(CheckConveyorEnum.Conveyor);
				}
				else if (SystemState.CalibratingScaleNO == Number)
				{
					SystemState.CalibratingScaleNO = 0;
					CalibratingConveyor(CheckConveyorEnum.Conveyor);
					if (SystemState.CalibratingScale)
					{
						// In span mode, re-selects every head before saving.
						CalibratingScale.ScaleNo(0);//0是所有秤头都选中
					}
					SaveCalibration();
				}
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// Looks up the station whose Number equals the current scale number. A missing station, an
		/// empty station, or in span mode one without Calibrating set, skips straight to
		/// CalibratingJudge. CalibratingJudge starts the conveyor wait on a background worker, so
		/// this skip does not recurse straight back here.
		/// </summary>
		private void ConveyorHandShakeComplete()
		{
			try
			{
				if (SystemState.CalibratingScale)
				{

					StationParameter tmpStationParameter = StationParameters.Where(n => n.Number == SystemState.CalibratingScaleNO).FirstOrDefault();
					if (tmpStationParameter != null && !tmpStationParameter.EmptyScale && tmpStationParameter.Calibrating)
					{
						// Selecting the head starts the chain ScaleNo, then Zero, then GroupUp2,
						// through the handlers below.
						CalibratingScale.ScaleNo(SystemState.CalibratingScaleNO);
					}
					else
					{
						CalibratingScale.ScaleNo(0);
						CalibratingJudge();
					}
				}
				else
				{
					StationParameter tmpStationParameter = StationParameters.Where(n => n.Number == SystemState.CalibratingScaleNO).FirstOrDefault();
					if (tmpStationParameter != null && !tmpStationParameter.EmptyScale)
					{
						CalibrationGetWeight();
					}
					else
					{
						CalibratingJudge();
					}
				}
			}
			catch (Exception ex)
			{
				Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
			}
		}

		/// <summary>
		/// 标定
		/// </summary>
		/// <param name="Number"></param>
		public void CalibratingScaleSpan(int Number)
		{
			// Multiplies the set value by 10, the inverse of the tenths scaling applied when
			// weights are read: 50 is sent as 500.
			CalibratingScale.Span(Number, SystemState.CalibratingValue * 10f);
		}

		/// <summary>
		/// After zeroing finishes, calls GroupUp2(false) as the next step of the span sequence.
		/// </summary>
		private void CalibratingScale_ZeroComplete(int Number)
		{
			GroupUp2(false);
		}

		/// <summary>
		/// After the span finishes, calls GroupDown2(false).
		/// </summary>
		private void CalibratingScale_SpanComplete(int Number)
		{
			GroupDown2(false);
		}

		/// <summary>
		/// Once a head is selected, zeroes that same head number.
		/// </summary>
		private void CalibratingScale_ScaleNoComplete(int Number)
		{
			CalibratingScale.Zero(Number);
		}
	}
}
