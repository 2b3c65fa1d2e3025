/*
 * Keeps one OPC UA subscription on an existing session for a list of items. The constructor stores
 * the session, items, group name and handler, then builds a subscription with one monitored item
 * per Item, tagged with that Item's ClientHandle. When the server reports a change, the handle is
 * used to look the Item up again in the same Items list. Its metadata is copied, with the new
 * value and a good-status flag, into a fresh Item, and DataChange is raised. Failures are logged,
 * not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Log = RedisService;
using Opc.Ua.Reference.Client.Event;

namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// OPC团体
    /// </summary>
    public class OpcuaSubscription : IOpcuaSubscription
    {
        //ua 监听组
       private Subscription subscription;
        /// <summary>
        /// 监听列表项目
        /// </summary>
        public List<Device.Item> Items { get; }

        /// <summary>
        /// 监听组名称
        /// </summary>
        public string GroupName { get; }


        /// <summary>
        /// 会话
        /// </summary>
        public OpcuaSession OPCsession { get; }

        /// <summary>
        /// 监听更改事件
        /// </summary>
        public event Event.ReceiveEvent.DataChangeEventHandler DataChange;

        /// <summary>
        /// 表示订阅对象
        /// </summary>
        /// <param name="session">OPC会话</param>
        /// <param name="Items">订阅的项目</param>
        /// <param name="GroupName">订阅的组名</param>
        public OpcuaSubscription(OpcuaSession session, List<Device.Item> Items, string GroupName, Event.ReceiveEvent.DataChangeEventHandler DataChange)
        {
            // Errors from CreateMonitoredItems are also caught here, so an object can be
            // constructed without a live subscription.
            try
            {
                this.OPCsession = session;
                this.Items = Items;
                this.GroupName = GroupName;
                // The handler is assigned before CreateMonitoredItems, so it is already attached
                // when the server starts publishing.
                this.DataChange = DataChange;

                CreateMonitoredItems(Items, GroupName);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        public void CreateMonitoredItems(List<Device.Item> Items, string GroupName)
        {
            try
            {


                // With no session, the subscription stays null and only a log entry records it.
                if (OPCsession.Session != null)
                {
                        subscription = new Subscription();
                        subscription.PublishingEnabled = true;
                        // At 500 ms publishing, KeepAliveCount 10 gives a keep-alive about every 5
                        // s when nothing changes. LifetimeCount 2000 lets the server keep the
                        // subscription for about 1000 s without publish requests.
                        subscription.PublishingInterval = 500;
                        subscription.KeepAliveCount = 10;
                        subscription.LifetimeCount = 2000;
                        // Zero means no limit on notifications per publish.
                        subscription.MaxNotificationsPerPublish = 0;
                        subscription.Priority = 0;

                        // The subscription must belong to the session before Create, which sends
                        // the request through it.
                        OPCsession.Session.AddSubscription(subscription);
                        subscription.Create();



                        foreach (Device.Item item in Items)
                        {
                            MonitoredItem monitoredItem = new MonitoredItem();
                            monitoredItem.StartNodeId = (NodeId)item.NodeId;
                            monitoredItem.AttributeId = Attributes.Value;
                            monitoredItem.DisplayName = item.DisplayName;
                            monitoredItem.MonitoringMode = MonitoringMode.Reporting;
                            monitoredItem.SamplingInterval = item.SamplingInterval;
                            // A queue of one with DiscardOldest keeps only the newest sample
                            // between publishes.
                            monitoredItem.QueueSize = 1;
                            monitoredItem.DiscardOldest = true;
                            // MonitoredItem_Notification casts this handle back to int to find the
                            // Item, so each ClientHandle should be unique within Items.
                            monitoredItem.Handle = item.ClientHandle;
                            monitoredItem.Notification += MonitoredItem_Notification;
                            subscription.AddItem(monitoredItem);

                            // A bad status only adds a log entry naming the item.
                            if (ServiceResult.IsBad(monitoredItem.Status.Error))
                            {
                                string Error = monitoredItem.Status.Error.StatusCode.ToString();
                                Log.Log.GetIns().WriteErrorLog(new Exception(item.DisplayName + ":" + Error), Log.Log.LogType.Error);
                            }
                        }

                        // Sends all queued monitored items to the server in one call.
                        subscription.ApplyChanges();
                }
                else
                {
                    Log.Log.GetIns().WriteErrorLog(new Exception("Session 为空 CreateMonitoredItems"), Log.Log.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 监听改变
        /// </summary>
        /// <param name="monitoredItem"></param>
        /// <param name="e"></param>
        private void MonitoredItem_Notification(MonitoredItem monitoredItem, MonitoredItemNotificationEventArgs e)
        {
            try
            {
                // Each notification yields a new single-element array, so subscribers never get
                // the Items entries themselves.
                Device.Item[] ItemValues = new Device.Item[1];
                ItemValues[0] = new Device.Item();


                // An unknown handle gives null here; the copy below then throws, and the catch
                // logs it without raising the event.
                Device.Item item = Items.Where(c => c.ClientHandle == (int)monitoredItem.Handle).FirstOrDefault();

                // The value is read from LastValue, the item's newest notification, cast to a
                // data-change notification.
                MonitoredItemNotification datavalue = (MonitoredItemNotification)monitoredItem.LastValue;


                ItemValues[0].NodeId = item.NodeId;
                ItemValues[0].ClientHandle = item.ClientHandle;
                ItemValues[0].ServerHandle = item.ServerHandle;
                ItemValues[0].DecimalDigit = item.DecimalDigit;
                ItemValues[0].LanguageCode = item.LanguageCode;
                ItemValues[0].Description = item.Description;
                ItemValues[0].Name = item.Name;
                ItemValues[0].DisplayName = item.DisplayName;
                ItemValues[0].Value = datavalue.Value.Value;
                ItemValues[0].Type = item.Type;
                // The flag is true only when the status text, upper-cased, equals GOOD. Any other
                // text, such as a Bad or Uncertain code, gives false.
                ItemValues[0].ResultID = (datavalue.Value.StatusCode.ToString().ToUpper() == "GOOD");
                // The display name, not the handle, is passed as requestHandle.
                DataChange?.Invoke(ItemValues, monitoredItem.DisplayName);


            }
            catch (Exception ex)
            {
                // Any failure while building the copy is logged and the event is not raised.
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }
    }
}
