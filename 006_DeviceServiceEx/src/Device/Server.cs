/*
 * Extends DeviceServer with the runtime identity of a connected server: client and server handles,
 * a line number, a display name, a device model string and a list of T entries. The property-grid
 * attributes place the handles, line number and name under a single category. Dispose returns the
 * connection endpoints and these members to blank values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DeviceServiceEx.Device
{
    [Serializable]
    public class Server<T>:DeviceServer, IDisposable
    {
        #region property
         
        private int clientHandle;
        /// <summary>
        /// 返回或设置客户端句柄
        /// </summary>        
        [DisplayName("客户端句柄"), Browsable(true), Localizable(false), Category("服务器"), Description("返回或设置客户端句柄!")]
        public int ClientHandle
        {
            get { return clientHandle; }
            set { clientHandle = value; }
        }


        private int serverHandle;
        /// <summary>
        /// 返回或设置服务器句柄
        /// </summary>        
        [DisplayName("服务器句柄"), Browsable(true), Localizable(false), Category("服务器"), Description("返回或设置服务器句柄!")]
        public int ServerHandle
        {
            get { return serverHandle; }
            set { serverHandle = value; }
        }


        private string lineNo;
        /// <summary>
        /// 返回或设置产线编号
        /// </summary>        
        [DisplayName("产线编码"), Browsable(true), Localizable(false), Category("服务器"), Description("返回或设置产线编号!")]
        public string LineNo
        {
            get { return lineNo; }
            set { lineNo = value; }
        }


        /// <summary>
        /// Name is separate from the inherited ServerName. Setting one does not change the other.
        /// </summary>
        private string name;
        /// <summary>
        /// 返回或设置服务器名称
        /// </summary>        
        [DisplayName("服务器名称"), Browsable(true), Localizable(false), Category("服务器"), Description("返回或设置服务器名称!")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }



        private string deviceModel;

        /// <summary>
        /// 设备型号
        /// </summary>
        public string DeviceModel
        {
            get { return deviceModel; }
            set { deviceModel = value; }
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
        /// Resets the inherited endpoints to null and 0 and sets StationNo to 1. It also clears the
        /// handles, LineNo, Name and ListItems. DeviceModel, the driver type, the PLC model, the
        /// serial settings and ServerName are left as they are. The entries in ListItems are
        /// dropped without being disposed.
        /// </summary>
        public void Dispose()
        {
            LocalIP = null;
            LocalPort = 0;
            RemoteIP = null;
            RemotePort = 0;
            StationNo = 1;
            ClientHandle = 0;
            LineNo = null;
            ListItems = null;
            Name = null;
            ServerHandle = 0;
        }
        #endregion

    }
}
