/*
 * Reads word lists, alarm history, per-form multilingual words and login users through a new
 * D_WordBank on each call, rethrowing any failure unchanged.
 */
using System;
using System.Data;
using FormSystem.DAL;

namespace FormSystem.BLL
{
    public class B_WordBank
    {
        /// <summary>
        /// 读取词语XML
        /// </summary>
        /// <param name="WordClassCode">词语类名</param>
        /// <param name="TypeCode">0中文 1英语 2日语</param>
        /// <param name="str">读取子类名称 为null不读取，为empty读取所有</param>
        /// <returns></returns>
        public DataTable GetWords(string WordClassCode, int TypeCode, string str = null)
        {
            try
            {
                // str is forwarded as given, keeping null and empty distinct; the method of the
                // same name in B_MaterialAndBucket does the same through D_MaterialAndBucket.
                return new D_WordBank().GetWordsXml(WordClassCode, TypeCode, str);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 报警历史
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <param name="AlarmGroup"></param>
        /// <returns></returns>
        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            try
            {
                // AlarmGroup is a string filter passed with the DateTime range unchanged.
                return new D_WordBank().GetAlarmLog(DateFrom, DateTo, AlarmGroup);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 多语言单词表
        /// </summary>
        /// <param name="FormName"></param>
        /// <returns></returns>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                // FormName selects which form's words are read.
                return new D_WordBank().GetMultiLanguageWords(FormName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取登录使用人员
        /// </summary>
        /// <returns></returns>
        public DataTable GetUser()
        {
            try
            {
                // Takes no filter; which users are returned is decided by the data layer.
                return new D_WordBank().GetUser();
            }
            catch
            {
                throw;
            }
        }
    }
}
