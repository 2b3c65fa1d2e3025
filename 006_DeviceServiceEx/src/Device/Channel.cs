/*
 * Holds a named, line-numbered list of T entries, with ComponentModel attributes that set how a
 * property grid shows it. The interfaces use it as Channel<Group<Item>>, so one channel gathers
 * several groups and a group is then picked from it by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DeviceServiceEx.Device
{
    [Serializable]
    public class Channel<T>:IDisposable
    {
        #region Property

        private string name;
        /// <summary>
        /// 返回或设置通道名称
        /// </summary>        
        [DisplayName("通道名称"), Browsable(true), Localizable(false), Category("通道名称"), Description("返回或设置通道名称!")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        private string lineNo;
        /// <summary>
        /// 返回或设置产线编号
        /// </summary>        
        [DisplayName("产线编码"), Browsable(true), Localizable(false), Category("产线编码"), Description("返回或设置产线编号!")]
        public string LineNo
        {
            get { return lineNo; }
            set { lineNo = value; }
        }
        

        /// <summary>
        /// Browsable(false) keeps the list out of the property grid. The field starts as null and
        /// nothing here creates it, so a caller must assign a list before adding entries.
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
        /// Clears only Name and LineNo. ListItems and the groups in it are left untouched, so
        /// disposing a channel does not dispose its contents.
        /// </summary>
        public void Dispose()
        {
            Name = null;
            LineNo = null;
        }
        #endregion
        
    }
}
