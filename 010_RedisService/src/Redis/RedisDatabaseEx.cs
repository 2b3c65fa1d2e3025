/*
 * Wraps a StackExchange.Redis IDatabase with get, set and delete helpers, plus a flag handshake
 * for each device key. The string stored at a device key acts as a status record: offset 0 holds
 * the read flag, offset 2 the write flag, and offsets 90 to 102 a 13-character millisecond
 * timestamp. Device values live in the hash "H"+key, in fields Value and WriteValue.
 * WriteControlAddr and ReadControlAddr stamp the time and raise a flag. CheckWriteComplete and
 * CheckReadComplete then poll until the flag reads "0", or until the stamp is more than 10 s old.
 * Exceptions are logged and replaced by null, true, TimeOut or silence, depending on the method.
 * The CreateGroup overloads build RedisGroup objects that drive this polling on timers.
 */
using RedisService.DeviceItem;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Group = RedisService.DeviceItem.Group;

namespace RedisService.Redis
{
    public class RedisDatabaseEx
    {
        /// <summary>
        /// Backing field for RedisDatabase. It stays null until a caller assigns it. Most methods
        /// then return null or do nothing, while GetCommunication and the Check methods hit the
        /// null inside their try block and report a fault instead.
        /// </summary>
        private IDatabase _RedisDatabase;
        /// <summary>
        /// 是否启用写Log
        /// </summary>
        public bool WLog { get; set; }
        /// <summary>
        /// Redis数据库实例
        /// </summary>
        public IDatabase RedisDatabase
        {
            get { return _RedisDatabase; }
            set { _RedisDatabase = value; }
        }
        /// <summary>
        /// 获取string的值
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetStringValue(string Key)
        {
            // StringGet returns a RedisValue and ToString turns it into text. The method returns
            // null when no database is set, or when the call throws after the exception is logged.
            try
            {
                if (RedisDatabase != null)
                {
                    return RedisDatabase.StringGet(Key).ToString();
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
                return null;
            }
        }

        /// <summary>
        /// 获取Hash的值
        /// </summary>
        /// <param name="Hash"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetHashValue(string Hash, string Key)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    // The hash and field names pass straight through, so callers add any prefix
                    // such as "H" themselves.
                    return RedisDatabase.HashGet(Hash, Key).ToString(); ;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
                return null;
            }
        }

        /// <summary>
        /// 获取HashALL的值
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetHashALL(string Hash)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    Dictionary<string, string> ReturnData = new Dictionary<string, string>();
                    // HashGetAll returns every field-value pair. A missing hash gives an empty
                    // array and therefore an empty dictionary, unlike the null returned for no
                    // database or an error.
                    HashEntry[] All = RedisDatabase.HashGetAll(Hash);
                    foreach (HashEntry temp in All)
                    {
                        // If a field name repeats, the first entry is kept, so Add never throws on
                        // a duplicate.
                        if (!ReturnData.ContainsKey(temp.Name))
                            ReturnData.Add(temp.Name, temp.Value);
                    }
                    return ReturnData;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
                return null;
            }
        }

        /// <summary>
        /// 判断客户端与主机通讯是否异常
        /// </summary>
        /// <param name="TimeOut">连接超时时间（ms）</param>
        /// <returns></returns>
        public bool GetCommunication(int TimeOut)
        {
            // Returns true to signal a fault. It returns false only when both heartbeat keys hold
            // digits and HT001 minus HT002 is at most TimeOut. Example: HT001 = 5000, HT002 = 4500
            // and TimeOut = 300 give 500 > 300, so true; TimeOut = 600 gives false. A negative
            // difference also gives false.
            try
            {
                //判断是否为数字的正则表达式
                Regex NumberJudge = new Regex("^[0-9]+$");
                //接受Redis心跳时间戳
                string HT001 = RedisDatabase.StringGet("HT001");
                //接受本心跳时间戳
                string HT002 = RedisDatabase.StringGet("HT002");
                // A missing or blank heartbeat key counts as a fault.
                if (!string.IsNullOrWhiteSpace(HT001) && !string.IsNullOrWhiteSpace(HT002))
                {
                    // The digits-only test runs on trimmed text, and long.Parse accepts the same
                    // surrounding whitespace. A digit string too long for a long makes Parse
                    // throw, and the catch turns that into true.
                    if (NumberJudge.Match(HT001.Trim()).Success && NumberJudge.Match(HT002.Trim()).Success)
                    {
                        //如果Reids端与本端的时间戳差大于超时时间则赋值true（报警用）
                        if (long.Parse(HT001) - long.Parse(HT002) > TimeOut)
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
                        return true;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // This also covers a null RedisDatabase, because this method calls StringGet
                // without testing it first.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
                return true;
            }
        }

        /// <summary>
        /// 修改对应string值
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void UpdateStringValue(string Key, string Value)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    // FireAndForget sends the command without waiting for a reply, so server-side
                    // errors never reach the catch block. A null expiry with When.Always
                    // overwrites any existing value with no time limit.
                    RedisDatabase.StringSet(Key, Value, null, When.Always, CommandFlags.FireAndForget);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
            }
        }
         
        /// <summary>
        /// 修改string对应字符串部分值
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        /// <param name="StartIndex"></param>
        /// <param name="Length"></param>
        public void UpdateStringValue(string Key, string Value, int StartIndex, int Length)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    //保证设置值为规定长度（不足补空格）
                    string Input = string.Format("{0,-" + Length + "}", Value.Substring(0, (Value.Length >= Length ? Length : Value.Length)));
                    // Exactly Length characters overwrite the span starting at StartIndex.
                    // Example: Value "ABCDE" with Length 3 writes "ABC"; Value "AB" with Length 4
                    // writes "AB  ". If the stored string is shorter than StartIndex, Redis fills
                    // the gap with zero bytes. A null Value throws at Substring, and that is only
                    // logged.
                    RedisDatabase.StringSetRange(Key, StartIndex, Input, CommandFlags.FireAndForget);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
            }
        }

        /// <summary>
        /// 修改对应HashValue
        /// </summary>
        /// <param name="Hash"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void UpdateHashValue(string Hash, string Key, string Value)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    // Unlike the string setters, this call waits for the reply, so a server error
                    // is caught and logged here.
                    RedisDatabase.HashSet(Hash, Key, Value);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
            }
        }

        /// <summary>
        /// 获取时间戳（客户端用）
        /// </summary>
        /// <returns></returns>
        public long GetTimeline()
        {
            // Milliseconds since the Unix epoch, measured from local time (DateTime.Now) rather
            // than UTC. The Check methods compare against this same clock, so stamp writers and
            // checkers in different time zones differ by their offset.
            TimeSpan timeSpan = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (long)timeSpan.TotalMilliseconds;
        }

        /// <summary>
        /// 写寄存器设备（需赋值对应存储用hash状态值）
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void WriteControlAddr(string Key, string Value)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    // The new value goes into field WriteValue of hash "H"+Key. It does not go
                    // into field Value, which the read check and change polling use.
                    RedisDatabase.HashSet(string.Format("H{0}", Key), "WriteValue", Value); //更新写入值
                    long Time = GetTimeline();
                    // The stamp is padded with spaces or cut to exactly 13 characters, so it fills
                    // offsets 90 to 102, the span the Check methods read back. Example: a 12-digit
                    // stamp 123456789012 is written as "123456789012 ".
                    string Input = string.Format("{0,-13}", Time.ToString().Substring(0, ((Time.ToString().Length >= 13 ? 13 : Time.ToString().Length))));
                    RedisDatabase.StringSetRange(Key, 90, Input, CommandFlags.FireAndForget);       //更新时间戳
                    // The integer 1 is sent as the text "1" into the single byte at offset 2. The
                    // value and stamp were sent first on the same connection, so anything that
                    // sees the flag also finds them in place.
                    RedisDatabase.StringSetRange(Key, 2, 1, CommandFlags.FireAndForget);            //触发寄存器写标志
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
            }
        }
        /// <summary>
        /// 读寄存器设备（触发梯形图去获取并在state标志位11前赋值）
        /// </summary>
        /// <param name="Key"></param>
        public void ReadControlAddr(string Key)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    long Time = GetTimeline();
                    string Input = string.Format("{0,-13}", Time.ToString().Substring(0, ((Time.ToString().Length >= 13 ? 13 : Time.ToString().Length))));
                    RedisDatabase.StringSetRange(Key, 90, Input, CommandFlags.FireAndForget);       //更新时间戳
                    // The read flag is at offset 0. The write flag at offset 2 is left as it was,
                    // so a read request does not disturb a pending write.
                    RedisDatabase.StringSetRange(Key, 0, 1, CommandFlags.FireAndForget);            //触发寄存器读标志
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
            }
        }

        /// <summary>
        /// 检查寄存器设备查写事件是否完成
        /// </summary>
        /// <param name="Key"></param>
        public OperationEnum CheckWriteComplete(string Key)
        {
            try
            {
                // The end index of StringGetRange is inclusive, so 90..102 returns the 13 stamp
                // characters and 2..2 the single write-flag character.
                string Timestamp = RedisDatabase.StringGetRange(Key, 90, 102);          //记录时间戳
                string State = RedisDatabase.StringGetRange(Key, 2, 2);                 //记录标志
                long Time = GetTimeline();                                              //当前时间戳
                Regex NumberJudge = new Regex("^[0-9]+$");                              //判断是否为数字的正则表达式
                long TempTimeStamp = 0;
                // A blank or non-numeric stamp is treated as the current time, so it never causes
                // TimeOut. Such a device stays Underway until its flag reads "0".
                if (!string.IsNullOrWhiteSpace(Timestamp))
                {
                    if (NumberJudge.Match(Timestamp.Trim()).Success)
                    {
                        TempTimeStamp = long.Parse(Timestamp);
                    }
                    else
                    {
                        TempTimeStamp = Time;
                    }
                }
                else
                {
                    TempTimeStamp = Time;
                }
                // "Fresh" means stamped within the last 10000 ms. Example: now = 50000 and stamp =
                // 42000 give 40000 <= 42000, so the flag decides; stamp = 39000 gives TimeOut. A
                // stamp in the future also counts as fresh.
                if (Time - 10000 <= TempTimeStamp)
                {
                    // Only the exact text "0" counts as done. Any other flag content, including an
                    // empty string, is Underway.
                    if (State == "0")
                    {
                        return OperationEnum.OK;
                    }
                    else
                    {
                        return OperationEnum.Underway;
                    }
                }
                else
                {
                    return OperationEnum.TimeOut;
                }
            }
            catch (Exception ex)
            {
                // Any exception here reports TimeOut. That includes a null RedisDatabase and a
                // stamp too large for long.Parse.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
                return OperationEnum.TimeOut;
            }
        }

        /// <summary>
        /// 检查寄存器设备读操作是否完成
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public OperationEnum CheckReadComplete(string Key, out string Value)
        {
            try
            {
                string Timestamp = RedisDatabase.StringGetRange(Key, 90, 102);              //记录时间戳
                // The read flag sits at offset 0, separate from the write flag at offset 2 that
                // CheckWriteComplete tests.
                string State = RedisDatabase.StringGetRange(Key, 0, 0);                     //记录标志
                string Return = RedisDatabase.StringGetRange(Key, 2, 2);                    //返回代码
                long Time = GetTimeline();                                                  //当前时间戳
                Regex NumberJudge = new Regex("^[0-9]+$");                                  //判断是否为数字的正则表达式
                long TempTimeStamp = 0;
                if (!string.IsNullOrWhiteSpace(Timestamp))
                {
                    if (NumberJudge.Match(Timestamp.Trim()).Success)
                    {
                        TempTimeStamp = long.Parse(Timestamp);
                    }
                    else
                    {
                        TempTimeStamp = Time;
                    }
                }
                else
                {
                    TempTimeStamp = Time;
                }
                if (Time - 10000 <= TempTimeStamp)
                {
                    if (State == "0")
                    {
                        // The result comes from field Value of hash "H"+Key. GetHashValue can
                        // return null on error, so Value may be null even when the status is OK.
                        Value = GetHashValue(string.Format("H{0}", Key), "Value");
                        return OperationEnum.OK;
                    }
                    else
                    {
                        // Value is an out parameter, so every path assigns it; unfinished,
                        // timed-out and failed reads all yield an empty string.
                        Value = "";
                        return OperationEnum.Underway;
                    }
                }
                else
                {
                    Value = "";
                    return OperationEnum.TimeOut;
                }

            }
            catch (Exception ex)
            {
                Value = "";
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
                return OperationEnum.TimeOut;
            }
        }

        /// <summary>
        /// 创建群组,关闭增量刷新
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(List<Device> devices, object TransactionID)
        {
            // Overloads without UpdateRate use 100 ms, and overloads without IsDataChange leave
            // change polling off. Every overload funnels into CreateGroupTemp, and a null input
            // returns null instead of a group.
            if (devices != null)
            {
                return CreateGroupTemp(devices, 100, false, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(List<Device> devices, bool IsDataChange, object TransactionID)
        {
            if (devices != null)
            {
                return CreateGroupTemp(devices, 100, IsDataChange, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组,关闭增量刷新
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(List<Device> devices, int UpdateRate, object TransactionID)
        {
            if (devices != null)
            {
                return CreateGroupTemp(devices, UpdateRate, false, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(List<Device> devices, int UpdateRate, bool IsDataChange, object TransactionID)
        {
            if (devices != null)
            {
                return CreateGroupTemp(devices, UpdateRate, IsDataChange, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组,关闭增量刷新
        /// </summary>
        /// <param name="group"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(Group group, object TransactionID)
        {
            if (group != null)
            {
                return CreateGroupTemp(group.Devices, 100, false, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="group"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(Group group, bool IsDataChange, object TransactionID)
        {
            if (group != null)
            {
                return CreateGroupTemp(group.Devices, 100, IsDataChange, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组,关闭增量刷新
        /// </summary>
        /// <param name="group"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(Group group, int UpdateRate, object TransactionID)
        {
            if (group != null)
            {
                return CreateGroupTemp(group.Devices, UpdateRate, false, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="group"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(Group group, int UpdateRate, bool IsDataChange, object TransactionID)
        {
            if (group != null)
            {
                return CreateGroupTemp(group.Devices, UpdateRate, IsDataChange, TransactionID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="GroupName"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(DeviceService deviceService, string GroupName, object TransactionID)
        {
            if (deviceService != null)
            {
                // Picks the first group whose Name matches exactly, and returns null when none
                // does. Groups itself must be non-null, because this line sits outside any try
                // block.
                Group group = deviceService.Groups.Where(gn => gn.Name == GroupName).FirstOrDefault();
                if (group != null)
                {
                    return CreateGroupTemp(group.Devices, 100, false, TransactionID);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="GroupName"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(DeviceService deviceService, string GroupName, bool IsDataChange, object TransactionID)
        {
            if (deviceService != null)
            {
                Group group = deviceService.Groups.Where(gn => gn.Name == GroupName).FirstOrDefault();
                if (group != null)
                {
                    return CreateGroupTemp(group.Devices, 100, IsDataChange, TransactionID);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="GroupName"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(DeviceService deviceService, string GroupName, int UpdateRate, object TransactionID)
        {
            if (deviceService != null)
            {
                Group group = deviceService.Groups.Where(gn => gn.Name == GroupName).FirstOrDefault();
                if (group != null)
                {
                    return CreateGroupTemp(group.Devices, UpdateRate, false, TransactionID);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="deviceService"></param>
        /// <param name="GroupName"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        public RedisGroup CreateGroup(DeviceService deviceService, string GroupName, int UpdateRate, bool IsDataChange, object TransactionID)
        {
            if (deviceService != null)
            {
                Group group = deviceService.Groups.Where(gn => gn.Name == GroupName).FirstOrDefault();
                if (group != null)
                {
                    return CreateGroupTemp(group.Devices, UpdateRate, IsDataChange, TransactionID);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="UpdateRate"></param>
        /// <param name="IsDataChange"></param>
        /// <param name="TransactionID"></param>
        /// <returns></returns>
        private RedisGroup CreateGroupTemp(List<Device> devices, int UpdateRate, bool IsDataChange, object TransactionID)
        {
            // The group starts its change timer in its constructor when IsDataChange is set. The
            // caller owns the group and disposes it to stop the timers.
            return new RedisGroup(this, UpdateRate, devices, IsDataChange, TransactionID);
        }

        /// <summary>
        /// 删除对应HashValue
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void DeleteHashValue(string Key, string Value)
        {
            try
            {
                if (RedisDatabase != null)
                {
                    // Removes the field named by the second argument from the hash named by the
                    // first; no stored value is compared.
                    RedisDatabase.HashDelete(Key, Value);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error); 
            }
        }
    }

}
