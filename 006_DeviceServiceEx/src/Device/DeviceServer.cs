/*
 * Carries the connection settings for one device server, reached either over the network or
 * through a serial port. It holds local and remote endpoints, a station number, the driver type
 * and PLC model, serial line settings, default-group parameters and an in-use flag. Every member
 * is a plain field-backed property with no checks, so any value is stored as given, including null
 * strings, zero ports or negative rates. Server<T> derives from this class and adds handles, a
 * name and an item list. IOPCServer.ConnectRemoteServer takes an instance of it.
 */
using System;
using DeviceServiceEx.Model;
using System.IO.Ports;

namespace DeviceServiceEx.Device
{
    [Serializable]
    public class DeviceServer 
    {
        #region 属性
        private string localIP;
        /// <summary>
        /// PMAC本地IP地址
        /// </summary>
        public string LocalIP
        {
            get { return localIP; }
            set { localIP = value; }
        }

        private int localPort;
        /// <summary>
        /// PMAC本地端口
        /// </summary>
        public int LocalPort
        {
            get { return localPort; }
            set { localPort = value; }
        }
        

        /// <summary>
        /// PLC IP
        /// </summary>
        private string remoteIP;
        public string RemoteIP
        {
          get{ return remoteIP;}
          set{remoteIP=value;}
        }

        /// <summary>
        ///  PLC Port 
        /// </summary>
        private int remotePort;

        public int RemotePort
        {
            get { return remotePort; }
            set { remotePort = value; }
        }

        /// <summary>
        /// Fatek 站号
        /// </summary>
        private int stationNo;

        /// <summary>
        /// A fresh instance holds 0 here, but Server&lt;T&gt;.Dispose resets this value to 1 rather
        /// than 0.
        /// </summary>
        public int StationNo
        {
            get { return stationNo; }
            set { stationNo = value; }
        }



        /// <summary>
        /// 获取或设置驱动类型
        /// </summary>
        private DeviceDriverTypeEnum dDTEnum;
        /// <summary>
        /// Until assigned, this holds the enum's first member, TCP, because the default value of
        /// the field is 0.
        /// </summary>
        public DeviceDriverTypeEnum DDTEnum
        {
            get { return dDTEnum; }
            set { dDTEnum = value; }
        }


        /// <summary>
        ///  获取或设置设备型号
        /// </summary>
        private PLCModelEnum pMEnum;

        /// <summary>
        /// An unset field holds 0, and PLCModelEnum starts its named members at 1. So until a model
        /// is assigned, the value matches none of Fatek, Mitsubishi_Fx3u or Mitsubishi_Q.
        /// </summary>
        public PLCModelEnum PMEnum
        {
            get { return pMEnum; }
            set { pMEnum = value; }
        }


        /// <summary>
        /// 串口端口名
        /// </summary>
        private string portName;

        /// <summary>
        /// PortName, BaudRate, Parity, DataBits and StopBits mirror the SerialPort settings of the
        /// same names. Parity and StopBits use the System.IO.Ports enums directly. None of them is
        /// checked here.
        /// </summary>
        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }

        /// <summary>
        /// 波特率
        /// </summary>
        private int baudRate;

        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        private Parity parity;

        public Parity Parity
        {
          get{ return parity;}
          set{parity=value;}
        }

        /// <summary>
        ///  数据位
        /// </summary>
        private int dataBits;

        public int DataBits
        {
          get{ return dataBits;}
          set{dataBits=value;}
        }

        private StopBits stopBits;

        public StopBits StopBits
        {
          get{ return stopBits;}
          set{stopBits=value;}
        }

        private string serverName;
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }


        /// <summary>
        /// DefaultGroupIsActive, DefaultGroupDeadband and DefaultGroupUpdateRate are stored as
        /// plain numbers and flags. No unit or range is enforced on them.
        /// </summary>
        private bool defaultGroupIsActive;
        /// <summary>
        /// 默认组
        /// </summary>
        public bool DefaultGroupIsActive
        {
            get { return defaultGroupIsActive; }
            set { defaultGroupIsActive = value; }
        }


        private float defaultGroupDeadband;
        /// <summary>
        /// 默认组死区
        /// </summary>
        public float DefaultGroupDeadband
        {
            get { return defaultGroupDeadband; }
            set { defaultGroupDeadband = value; }
        }


        private int defaultGroupUpdateRate;
        /// <summary>
        /// 默认组更新频率
        /// </summary>
        public int DefaultGroupUpdateRate
        {
            get { return defaultGroupUpdateRate; }
            set { defaultGroupUpdateRate = value; }
        }
        

        /// <summary>
        /// False until set. Nothing in this class reads or changes the flag.
        /// </summary>
        private bool isUse;

        /// <summary>
        /// 此服务器是否被使用
        /// </summary>
        public bool IsUse
        {
            get { return isUse; }
            set { isUse = value; }
        }

        #endregion
    }
       
}
