/*
 * Represents one device point: where it lives (Path, Address, ItemID), the value it holds, and
 * handles and status fields that the read and write code fills in. A value can sit in the untyped
 * Value or in one of several typed slots: int, float, double, char array, bool, string array or
 * string dictionary. The Type string names the PLC data type. Nothing here keeps these slots
 * consistent, so a reader must use the slot the writer filled. Arrays and lists of Item are what
 * the read, write and data-change callbacks in ReceiveEvent carry.
 */
using System;
using System.Collections.Generic;

namespace DeviceServiceEx.Device
{
    [Serializable]
    public class Item:IDisposable
    {
        #region IDispose
        /// <summary>
        /// Releases only three reference-type value holders: Value, ItemValues and the dictionary.
        /// BinaryValue, the string fields, the numeric and bool slots and the handles all keep
        /// their current contents.
        /// </summary>
        public void Dispose()
        {
            Value = null;
            ItemValues = null;
            dicValues = null;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 设备PATH
        /// </summary>
        private string path;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }


        /// <summary>
        /// 设备地址
        /// </summary>
        private string address;

        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        
        /// <summary>
        /// Holds any type. A number or bool stored here is boxed, and a reader must cast it back to
        /// the same type.
        /// </summary>
        private object objValue;
        public object Value
        {
            get { return objValue; }
            set { objValue = value; }
        }


        /// <summary>
        /// 整数
        /// </summary>
        private int decimalValue;
        /// <summary>
        /// Despite the name, this is an int and not System.Decimal. Fractional digits are not
        /// stored here; DecimalDigit keeps a separate digit count.
        /// </summary>
        public int DecimalValue
        {
            get { return decimalValue; }
            set { decimalValue = value; }
        }


        /// <summary>
        /// 浮点数
        /// </summary>
        private float floatValue;
        public float FloatValue
        {
            get { return floatValue; }
            set { floatValue = value; }
        }


        /// <summary>
        /// 双精度
        /// </summary>
        private double doubleValue;
        public double DoubleValue
        {
            get { return doubleValue; }
            set { doubleValue = value; }
        }


        /// <summary>
        /// 字符串
        /// </summary>
        private char[] binaryValue;

        /// <summary>
        /// A char array that stays null until assigned.
        /// </summary>
        public char[] BinaryValue
        {
            get { return binaryValue; }
            set { binaryValue = value; }
        }


        /// <summary>
        /// 0,1
        /// </summary>
        private bool booleanValue;

        public bool BooleanValue
        {
            get { return booleanValue; }
            set { booleanValue = value; }
        }


        /// <summary>
        /// 数组值
        /// </summary>
        private string[] itemValues;

        public string[] ItemValues
        {
            get { return itemValues; }
            set { itemValues = value; }
        }


        /// <summary>
        /// 组合值
        /// </summary>
        private Dictionary<string, string> DicValues;

        /// <summary>
        /// The private field is called DicValues and the public property dicValues. Dispose clears
        /// the dictionary through this property.
        /// </summary>
        public Dictionary<string, string> dicValues
        {
            get { return DicValues; }
            set { DicValues = value; }
        }

        /// <summary>
        /// 字节
        /// </summary>
        private int bytes;

        /// <summary>
        /// The property Byte is backed by an int field, so it can hold values outside 0 to 255.
        /// </summary>
        public int Byte
        {
            get { return bytes; }
            set { bytes = value; }
        }


        /// <summary>
        /// 设备名称
        /// </summary>
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// 设备数据类型  BOOL,CHAR,BYTE,WORD,DWORD,LONG,REAL
        /// </summary>
        private string type;

        /// <summary>
        /// Free text, with no check that it is one of BOOL, CHAR, BYTE, WORD, DWORD, LONG or REAL.
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }


        private string languageCode;
        /// <summary>
        /// 语言码
        /// </summary>
        public string LanguageCode
        {
            get { return languageCode; }
            set { languageCode = value; }
        }


        /// <summary>
        /// 服务器句柄
        /// </summary>
        private int serverHandle;

        /// <summary>
        /// ServerHandle and ClientHandle stay 0 until the server code assigns them.
        /// </summary>
        public int ServerHandle
        {
            get { return serverHandle; }
            set { serverHandle = value; }
        }


        /// <summary>
        /// 客户端句柄
        /// </summary>
        private int clientHandle;

        public int ClientHandle
        {
            get { return clientHandle; }
            set { clientHandle = value; }
        }


        /// <summary>
        /// 步骤
        /// </summary>
        private int step;

        public int Step
        {
            get { return step; }
            set { step = value; }
        }


        /// <summary>
        /// 设备长度
        /// </summary>
        private int length;

        public int Length
        {
            get { return length; }
            set { length = value; }
        }


        /// <summary>
        ///  小数点位数
        /// </summary>
        private int decimalDigit;

        /// <summary>
        /// Only a count of digits; no rounding or scaling is applied to the value slots here.
        /// </summary>
        public int DecimalDigit
        {
            get { return decimalDigit; }
            set { decimalDigit = value; }
        }


        /// <summary>
        /// 设备是否完成
        /// </summary>
        private bool isComplete;

        public bool IsComplete
        {
            get { return isComplete; }
            set { isComplete = value; }
        }
        /// <summary>
        /// 设备项ID
        /// </summary>
        private string itemID;

        public string ItemID
        {
            get { return itemID; }
            set { itemID = value; }
        }


        /// <summary>
        /// 设备状态
        /// </summary>
        private string quality;

        /// <summary>
        /// Status is kept as free text rather than as a number or enum.
        /// </summary>
        public string Quality
        {
            get { return quality; }
            set { quality = value; }
        }


        /// <summary>
        /// 设备结果
        /// </summary>
        private bool resultID;

        /// <summary>
        /// Despite the name, this holds a bool result, not an identifier.
        /// </summary>
        public bool ResultID
        {
            get { return resultID; }
            set { resultID = value; }
        }
        

        #endregion

    }

   
}
