/*
 * Singleton file logger: GetIns returns one shared instance whose Write methods build a
 * timestamped text block and append it to a .log file under the application base directory.
 * LogType picks a subfolder, a yyyyMM folder groups files by month, and the file is named by day,
 * optionally prefixed with a caller-supplied name; PCRequestHandshake passes its group name. Every
 * method swallows its own exceptions, so a logging failure never reaches the caller, and all
 * writes go through one static lock.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Opc.Ua.Reference.Client.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    class Log
    {
        /// <summary>
        /// 日志层级
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// 系统
            /// </summary>
            System,
            /// <summary>
            /// 错误
            /// </summary>
            Error = 10,
            /// <summary>
            /// Opcua数据变更
            /// </summary>
            DataChange = 20,
            /// <summary>
            /// 握手
            /// </summary>
            Handshake = 30
        }
        /// <summary>
        /// 单例
        /// </summary>
        static Log _instance = new Log();
        /// <summary>
        /// Static, so writes from every Log instance append one block at a time.
        /// </summary>
        static object lockHelper = new object();
        /// <summary>
        /// Root for all logs; each file ends up under this path plus a Log folder, a type folder
        /// and a yyyyMM folder.
        /// </summary>
        string LogPath = System.AppDomain.CurrentDomain.BaseDirectory + @"Opc.Ua.Reference.Client\Driver\";

        /// <summary>
        /// Public, so instances besides the GetIns singleton can be created; they still share the
        /// static lock.
        /// </summary>
        public Log()
        {
        
        }
        public static Log GetIns()
        {
            return _instance;
        }
        /// <summary>
        /// An undefined LogType adds no type folder, so the month folder then sits directly under
        /// LogPath.
        /// </summary>
        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                string subLogPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        subLogPath += @"\Log\System\";
                        break;
                    case LogType.Error:
                        subLogPath += @"\Log\Error\";
                        break;
                    case LogType.DataChange:
                        subLogPath += @"\Log\DataChange\";
                        break;
                    case LogType.Handshake:
                        subLogPath += @"\Log\Handshake\";
                        break;
                    default:
                        break;
                }
                // Folder per month and file per day, both taken from the local clock at write
                // time.
                subLogPath += DateTime.Now.ToString("yyyyMM") + @"\";
                string fileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                lock (lockHelper)
                {
                    new FilesOperation().SaveFile(subLogPath, fileName, LogStr);
                }
            }
            catch { }
        }

        /// <summary>
        /// LogFilePath adds a further subfolder only for System and Error; DataChange and Handshake
        /// ignore it. The file name is prefixed with LogFileName, so a group named G1 writes to
        /// G1_yyyy-MM-dd.log.
        /// </summary>
        private void WriteLog(string LogStr, LogType logType, string LogFileName, String LogFilePath = null)
        {
            try
            {
                string subLogPath = LogPath;
                switch (logType)
                {
                    case LogType.System:
                        subLogPath += @"\Log\System\" + (LogFilePath == null ? "" : $"{LogFilePath}\\");
                        break;
                    case LogType.Error:
                        subLogPath += @"\Log\Error\" + (LogFilePath == null ? "" : $"{LogFilePath}\\");
                        break;
                    case LogType.DataChange:
                        subLogPath += @"\Log\DataChange\";
                        break;
                    case LogType.Handshake:
                        subLogPath += @"\Log\Handshake\";
                        break;
                    default:
                        break;
                }
                subLogPath += DateTime.Now.ToString("yyyyMM") + @"\";
                string fileName = $"{LogFileName}_{DateTime.Now.ToString("yyyy-MM-dd")}.log";
                lock (lockHelper)
                {
                    new FilesOperation().SaveFile(subLogPath, fileName, LogStr);
                }
            }
            catch { }
        }

        public void WriteErrorLog(Exception ex, LogType logType)
        {
            try
            {
                DateTime now = DateTime.Now;
                // Milliseconds are appended unpadded after the seconds colon, so 5 ms is written
                // as :5.
                string nowDateTime = $"[{now.ToString("yyyy-MM-dd HH:mm:ss:")}{now.Millisecond.ToString()}] ";
                StringBuilder message = new StringBuilder();
                message.AppendLine("----------------------------------");
                // Logs the innermost exception's message and stack via GetBaseException, then the
                // outer exception's message, source and stack, so a wrapped exception appears at
                // both levels.
                message.AppendFormat("{0} Error Msg：{1}", nowDateTime, ex.GetBaseException().Message);
                message.AppendLine();
                message.AppendFormat("{0} Stack：{1}", nowDateTime, ex.GetBaseException().StackTrace);
                message.AppendLine();
                message.AppendFormat("{0} Ect：{1}", nowDateTime, logType);
                message.AppendLine();
                message.AppendFormat("{0} {1}", nowDateTime, ex.Message.ToString());
                message.AppendLine();
                message.AppendFormat("{0} {1}", nowDateTime, ex.Source);
                message.AppendLine();
                message.AppendFormat("{0} {1}", nowDateTime, ex.StackTrace);
                message.AppendLine();
                message.AppendLine("----------------------------------");
                WriteLog(message.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }

        public void WriteErrorLog(Exception ex, LogType logType, String LogFileName, String LogFilePath = null)
        {
            try
            {
                // Builds the same block as the two-argument overload, routed to the named file and
                // optional subfolder.
                DateTime now = DateTime.Now;
                string nowDateTime = $"[{now.ToString("yyyy-MM-dd HH:mm:ss:")}{now.Millisecond.ToString()}] ";
                StringBuilder message = new StringBuilder();
                message.AppendLine("----------------------------------");
                message.AppendFormat("{0} Error Msg：{1}", nowDateTime, ex.GetBaseException().Message);
                message.AppendLine();
                message.AppendFormat("{0} Stack：{1}", nowDateTime, ex.GetBaseException().StackTrace);
                message.AppendLine();
                message.AppendFormat("{0} Ect：{1}", nowDateTime, logType);
                message.AppendLine();
                message.AppendFormat("{0} {1}", nowDateTime, ex.Message.ToString());
                message.AppendLine();
                message.AppendFormat("{0} {1}", nowDateTime, ex.Source);
                message.AppendLine();
                message.AppendFormat("{0} {1}", nowDateTime, ex.StackTrace);
                message.AppendLine();
                message.AppendLine("----------------------------------");
                WriteLog(message.ToString(), logType, LogFileName, LogFilePath);
            }
            catch (Exception)
            {
            }
        }

        public void WriteReadmeLog(System.Collections.ArrayList arrMsg, LogType logType)
        {
            try
            {
                DateTime now = DateTime.Now;
                // One timestamp is taken on entry, so every line of the block carries the same
                // time.
                string nowDateTime = $"[{now.ToString("yyyy-MM-dd HH:mm:ss:")}{now.Millisecond.ToString()}] ";
                StringBuilder message = new StringBuilder();
                message.AppendLine("----------------------------------");
                // Each ArrayList entry becomes one timestamped line between separator lines,
                // formatted through its ToString.
                foreach (var m in arrMsg)
                {
                    message.AppendFormat("{0} {1}", nowDateTime, m);
                    message.AppendLine();
                }
                message.AppendLine("----------------------------------");
                WriteLog(message.ToString(), logType);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Named-file variant; PCRequestHandshake calls it with its group name as LogFileName.
        /// </summary>
        public void WriteReadmeLog(System.Collections.ArrayList arrMsg, LogType logType, String LogFileName, String LogFilePath = null)
        {
            try
            {
                DateTime now = DateTime.Now;
                string nowDateTime = $"[{now.ToString("yyyy-MM-dd HH:mm:ss:")}{now.Millisecond.ToString()}] ";
                StringBuilder message = new StringBuilder();
                message.AppendLine("----------------------------------");
                foreach (var m in arrMsg)
                {
                    message.AppendFormat("{0} {1}", nowDateTime, m);
                    message.AppendLine();
                }
                message.AppendLine("----------------------------------");
                WriteLog(message.ToString(), logType, LogFileName, LogFilePath);
            }
            catch (Exception)
            {
            }
        }
    }
}
