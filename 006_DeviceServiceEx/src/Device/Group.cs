/*
 * Describes one group of device entries of type T, which the interfaces fill with Item, together
 * with its subscription settings. These settings are an update rate, a subscription flag and
 * handle, data-change, read and write flags, and a transaction ID. The ComponentModel attributes
 * give each visible property a display name and category for a property grid, and ListItems is
 * hidden from it. Groups are handed to the CreateGroup and handshake factory methods of the server
 * interfaces. A Channel can hold several groups, from which one is chosen by GroupName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DeviceServiceEx.Device
{
    [Serializable]
    public class Group<T> : IDisposable
    {
        #region Property

        private string name;
        /// <summary>
        /// 返回或设置设备组名称
        /// </summary>        
        [DisplayName("组名"), Browsable(true), Localizable(false), Category("组名"), Description("返回或设置设备组名称!")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// Sort is a string, so any ordering by it is textual. For example, "10" orders before "9".
        /// </summary>
        private string sort;

        /// <summary>
        /// 返回或设置设备组排序位置
        /// </summary>       
        [DisplayName("位置分类"), Browsable(true), Localizable(false), Category("设备组名"), Description("返回或设置设备组排序位置!")]
        public string Sort
        {
            get { return sort; }
            set { sort = value; }
        }


        private string description;
        /// <summary>
        /// 返回或设置设备组名描述
        /// </summary>        
        [DisplayName("组名描述"), Browsable(true), Localizable(false), Category("设备组名"), Description("返回或设置设备组名描述!")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }


        /// <summary>
        /// Stored as a plain int. No unit or range is checked here.
        /// </summary>
        private int updateRate;
        /// <summary>
        /// 使用更新频率指定其中一组设备项和其他组相对重要性的值
        /// </summary>        
        [DisplayName("更新频率"), Browsable(true), Localizable(false), Category("设备组名"), Description("使用更新频率指定相对重要性的值!")]
        public int UpdateRate
        {
            get { return updateRate; }
            set { updateRate = value; }
        }


        private bool isSubscribed;
        /// <summary>
        /// 获取此组是否按监视回调”设定为活动。
        /// </summary>        
        [DisplayName("监视回调"), Browsable(true), Localizable(false), Category("设备组名"), Description("获取此组是否按监视回调”设定为活动!")]
        public bool IsSubscribed
        {
            get { return isSubscribed; }
            set { isSubscribed = value; }
        }


        private bool dataChange;
        /// <summary>
        ///  DataChange
        /// </summary>        
        [DisplayName("数据变化"), Browsable(true), Localizable(false), Category("设备组名"), Description("数据发生变化!")]
        public bool DataChange
        {
            get { return dataChange; }
            set { dataChange = value; }
        }


        /// <summary>
        /// The property is called Write while its field is isWrite. Read and isRead below follow
        /// the same pattern.
        /// </summary>
        private bool isWrite;
        /// <summary>
        /// 是否写
        /// </summary>        
        [DisplayName("可写"), Browsable(true), Localizable(false), Category("设备组名"), Description("是否可写!")]
        public bool Write
        {
            get { return isWrite; }
            set { isWrite = value; }
        }


        private bool isRead;
        /// <summary>
        /// 是否读
        /// </summary>        
        [DisplayName("可读"), Browsable(true), Localizable(false), Category("设备组名"), Description("是否可读!")]
        public bool Read
        {
            get { return isRead; }
            set { isRead = value; }
        }


        /// <summary>
        /// INetGroup calls and PLCRespondHandler also carry an int TransactionID. This property
        /// holds such a number for the group but does not generate or advance it.
        /// </summary>
        private int transactionID;
        /// <summary>
        /// 事务ID
        /// </summary>
        [DisplayName("事物号"), Browsable(true), Localizable(false), Category("设备组名"), Description("事务ID!")]
        public int TransactionID
        {
            get { return transactionID; }
            set { transactionID = value; }
        }


        /// <summary>
        /// Kept as a string, whereas DataChangeEventHandler passes its subscriptionHandle as
        /// object.
        /// </summary>
        private string subscriptionHandle;
        /// <summary>
        /// 订阅句柄
        /// </summary>
        [DisplayName("订阅句柄"), Browsable(true), Localizable(false), Category("设备组名"), Description("订阅句柄!")]
        public string SubscriptionHandle
        {
            get { return subscriptionHandle; }
            set { subscriptionHandle = value; }
        }


        /// <summary>
        /// Null until assigned. Browsable(false) keeps it out of the property grid.
        /// </summary>
        private List<T> listItems;
        /// <summary>
        /// 返回或设置设备项
        /// </summary>
        [Browsable(false)]
        public List<T> ListItems
        {
            get { return listItems; }
            set { listItems = value; }
        }
        #endregion

        #region IDispose成员
        /// <summary>
        /// Clears Name, Sort and ListItems only. Description, the flags, UpdateRate, TransactionID
        /// and SubscriptionHandle keep their values. The Item entries that were in the list are
        /// dropped without being disposed.
        /// </summary>
        public void Dispose()
        {
            Name = null;
            Sort = null;
            ListItems = null;
        }
        #endregion

    }
}
