/*
 * Drives a PC-initiated handshake over one OPC UA group. DeviceAction writes Start and Request ON,
 * then the handler on handshakeValue reacts as Receive and Complete change: it writes Request OFF,
 * later Start OFF, and raises DeviceActionComplete. Each write goes through opcuaGroup.AsyncWrite
 * with a step number as handle (11 Start+Request ON, 20 Request OFF, 10 Start OFF) and arms the
 * Dountdown with the same number. A fully successful write completion stops the countdown;
 * otherwise its elapse handler logs a timeout and repeats that write. Nothing in this class sets
 * handshakeValue, so the sequence only advances when it is changed from outside.
 */
using Opc.Ua.Reference.Client.Device;
using Dountdown = DeviceServiceEx.Dountdown;
using Log = RedisService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Reference.Client.Handshake
{
    /// <summary>
    /// PC发起握手
    /// </summary>
    public class PCRequestHandshake : IDisposable
    {
        /// <summary>
        /// 倒计时
        /// </summary>
        Dountdown dountdown;
        /// <summary>
        /// Session used once by the constructors to create the OPC group.
        /// </summary>
        public OpcuaSession session { get; }
        /// <summary>
        /// DeviceAction proceeds only with exactly four items; writes pick items by ServerHandle, 1
        /// being written as Start and 2 as Request.
        /// </summary>
        public List<Item> Items { get; }
        public string GroupName { get; }
        /// <summary>
        /// Group created from Items and GroupName; all writes go through it and its
        /// AsyncWriteComplete drives countdown stopping.
        /// </summary>
        IOpcuaGroup opcuaGroup { get; }
        /// <summary>
        /// Read-back state; its ValueChange is wired to HandshakeValue_ValueChange, which issues
        /// the OFF steps.
        /// </summary>
        public HandshakeValue handshakeValue { get; }
        /// <summary>
        /// Commanded state, updated right after each write is issued rather than after it is
        /// confirmed.
        /// </summary>
        public HandshakeValue handshakeControlValue { get; set; }
        /// <summary>
        /// Caller's handle from the latest DeviceAction, handed back through DeviceActionComplete;
        /// each new DeviceAction call overwrites it.
        /// </summary>
        object requestHandle { get; set; }

        /// <summary>
        /// Raised with 0 and the stored requestHandle when the sequence reaches the Start OFF step.
        /// </summary>
        public event Event.ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;

        /// <summary>
        /// Subscribes to handshakeValue changes and group write completions, then creates a
        /// Dountdown with argument 3. Exceptions are logged and swallowed, so if CreateGroup
        /// throws, opcuaGroup and dountdown stay null and the instance is still returned.
        /// </summary>
        public PCRequestHandshake(OpcuaSession session, List<Item> Items, string GroupName)
        {
            try
            {
                this.session = session;
                this.Items = Items;
                this.GroupName = GroupName;
                handshakeControlValue = new HandshakeValue();
                handshakeValue = new HandshakeValue();
                handshakeValue.ValueChange += HandshakeValue_ValueChange;
                opcuaGroup = this.session.CreateGroup(Items, GroupName);
                opcuaGroup.AsyncWriteComplete += OpcuaGroup_AsyncWriteComplete;
                dountdown = new Dountdown(3);
                dountdown.TimeElapsedComplete += Dountdown_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }
        
        /// <summary>
        /// Same wiring as the list constructor, with items and name taken from the Group.
        /// </summary>
        public PCRequestHandshake(OpcuaSession session, Group group)
        {
            try
            {
                this.session = session;
                this.Items = group.Items;
                this.GroupName = group.Name;
                handshakeValue = new HandshakeValue();
                handshakeControlValue = new HandshakeValue();
                handshakeValue.ValueChange += HandshakeValue_ValueChange;
                opcuaGroup = this.session.CreateGroup(Items, GroupName);
                opcuaGroup.AsyncWriteComplete += OpcuaGroup_AsyncWriteComplete;
                dountdown = new Dountdown(3);
                dountdown.TimeElapsedComplete += Dountdown_TimeElapsedComplete;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 设备动作
        /// </summary>
        /// <param name="requestHandle"></param>
        public void DeviceAction(object requestHandle)
        {
            try
            {
                // Stored before any check, so even a rejected call replaces the handle later
                // reported by DeviceActionComplete.
                this.requestHandle = requestHandle;
                // With any count other than four, only a configuration error is logged and nothing
                // is written.
                if (Items != null && Items.Count == 4)
                {
                    //判断当前握手状态
                    if (handshakeValue.Start && handshakeValue.Request)
                    {
                        ArrayList arrMsg = new ArrayList();
                        arrMsg.Add($"{GroupName}=>Start Request 当前状态为ON 不执行Start Request ON写入");
                        Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                    }
                    else
                    {
                        // Reached unless the read-back state already shows Start and Request both
                        // ON; in that case a repeated call does not rewrite them.
                        StartRequestON();
                        handshakeControlValue.Start = true;
                        handshakeControlValue.Request = true;
                    }
                }
                else
                {
                    ArrayList arrMsg = new ArrayList();
                    arrMsg.Add($"{GroupName}=>点位配置错误");
                    Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }

        private void StartRequestON()
        {
            try
            {
                // Armed before writing, so a write that never completes is retried by
                // Dountdown_TimeElapsedComplete with the same step number 11.
                dountdown.Start(new object[] { 11 });
                // Only items with ServerHandle 1 or 2 are set true and written. Handle 11 lets the
                // completion and timeout handlers identify this step.
                List<Item> updateItems = Items.Where(c => c.ServerHandle == 1 || c.ServerHandle == 2).ToList();
                updateItems.ForEach(v => v.Value = true);
                ArrayList arrMsg = new ArrayList();
                arrMsg.Add($"{GroupName}=>Start Request  开始写入ON");
                Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                opcuaGroup.AsyncWrite(updateItems.ToArray(), 11);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }

        private void RequestOFF()
        {
            try
            {
                // Step 20 clears only ServerHandle 2 and leaves ServerHandle 1 untouched.
                dountdown.Start(new object[] { 20 });
                List<Item> updateItems = Items.Where(c => c.ServerHandle == 2).ToList();
                updateItems.ForEach(v => v.Value = false);
                ArrayList arrMsg = new ArrayList();
                arrMsg.Add($"{GroupName}=>Request  开始写入OFF");
                Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                opcuaGroup.AsyncWrite(updateItems.ToArray(), 20);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }

        /// <summary>
        /// Step 10 clears ServerHandle 1, the last write of the sequence.
        /// </summary>
        private void StartOFF()
        {
            try
            {
                dountdown.Start(new object[] { 10 });
                List<Item> updateItems = Items.Where(c => c.ServerHandle == 1).ToList();
                updateItems.ForEach(v => v.Value = false);
                ArrayList arrMsg = new ArrayList();
                arrMsg.Add($"{GroupName}=>Start 开始写入OFF");
                Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                opcuaGroup.AsyncWrite(updateItems.ToArray(), 10);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }

        /// <summary>
        /// Runs when the countdown armed by a write runs out; the first argument is the step number
        /// passed to Start. Reissuing that write re-arms the countdown, so a step keeps retrying
        /// until a write completion with no failed items calls Stop.
        /// </summary>
        private void Dountdown_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // An empty argument array or an unknown step number does nothing, so no retry
                // follows; a non-int first argument makes the cast throw, which is logged.
                if (ActionEventArgs.Count() > 0)
                {
                    switch ((int)ActionEventArgs[0])
                    {
                        case 11:
                            ArrayList arrMsg = new ArrayList();
                            arrMsg.Add($"{GroupName}=>Start Request 写入ON 超时");
                            Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                            StartRequestON();
                            break;
                        case 10:
                            arrMsg = new ArrayList();
                            arrMsg.Add($"{GroupName}=>Start 写入OFF 超时");
                            Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                            StartOFF();
                            break;
                        case 20:
                            arrMsg = new ArrayList();
                            arrMsg.Add($"{GroupName}=>Request 写入OFF 超时");
                            Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                            RequestOFF();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }

        /// <summary>
        /// 异步写入完成事件
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void OpcuaGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The countdown stops only if every returned item has ResultID true. On any
                // failure the NodeId and StatusCode of each item are logged and the countdown
                // keeps running, so the timeout handler repeats the step.
                if (ItemValues.Where(b => b.ResultID == false).Count() == 0)
                {
                    dountdown.Stop();
                    // This parameter is the step number given to AsyncWrite and hides the property
                    // holding the caller's handle; per step only the log text differs, and the
                    // next step is triggered by handshakeValue changes, not here.
                    switch ((int)requestHandle)
                    {
                        case 11:
                            ArrayList arrMsg = new ArrayList();
                            arrMsg.Add($"{GroupName}=>Start Request 写入ON 成功");
                            Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                            break;
                        case 10:
                            arrMsg = new ArrayList();
                            arrMsg.Add($"{GroupName}=>Start 写入OFF 成功");
                            Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                            break;
                        case 20:
                            arrMsg = new ArrayList();
                            arrMsg.Add($"{GroupName}=>Request 写入OFF 成功");
                            Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Handshake, GroupName);
                            break;
                    }
                }
                else
                {
                    ArrayList arrMsg = new ArrayList();
                    arrMsg.Add("写入失败");
                    foreach (var v in ItemValues)
                    {
                        arrMsg.Add($"{v.NodeId},{v.StatusCode}");
                    }
                    Log.Log.GetIns().WriteReadmeLog(arrMsg, Log.Log.LogType.Error, GroupName);
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }
        /// <summary>
        /// 值变更事件
        /// </summary>
        /// <param name="AttributeIndex"></param>
        /// <param name="Value"></param>
        private void HandshakeValue_ValueChange(int AttributeIndex, bool Value)
        {
            try
            {
                ArrayList arrMsg1 = new ArrayList();
                // Index 0 (SinglePoint) maps to an empty name in this line.
                arrMsg1.Add($"{GroupName}=>{(AttributeIndex == 1 ? "Start" : (AttributeIndex == 2 ? "Request" : (AttributeIndex == 3 ? "Receive" : (AttributeIndex == 4 ? "Complete" : ""))))}值{Value}");
                arrMsg1.Add($"{GroupName}=>Start{handshakeValue.Start}, Request:{handshakeValue.Request}, Receive:{handshakeValue.Receive}, Complete:{handshakeValue.Complete}");
                Log.Log.GetIns().WriteReadmeLog(arrMsg1, Log.Log.LogType.Handshake, GroupName);
                // Only changes of Receive (3) or Complete (4) advance the sequence; changes to
                // Start or Request are only logged.
                if (AttributeIndex == 3 || AttributeIndex == 4)
                {
                    // Example: Start, Request and Receive read ON, then Complete turns true. All
                    // four are ON and Value is true, so Request is written OFF.
                    if (handshakeValue.Start && handshakeValue.Request && handshakeValue.Receive && handshakeValue.Complete && Value)
                    {
                        RequestOFF();
                        handshakeControlValue.Request = false;
                    }
                    else if (handshakeValue.Start && !handshakeValue.Request && !handshakeValue.Receive && !handshakeValue.Complete && !Value)
                    {
                        // Reached when Receive or Complete turns OFF and only Start is still ON,
                        // that is after Request has read back OFF and both device signals dropped.
                        // Start is cleared and completion reported with code 0 without waiting for
                        // the Start OFF write to confirm.
                        StartOFF();
                        handshakeControlValue.Start = false;
                        DeviceActionComplete?.Invoke(0, requestHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
            }
        }


        /// <summary>
        /// Only stops the countdown; event subscriptions and the OPC group are left as they are.
        /// </summary>
        public void Dispose()
        {
            dountdown.Stop();
        }
    }
}
