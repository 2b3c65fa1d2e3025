/*
 * Builds timestamped text blocks from exceptions or message lists and appends them, through
 * FilesOperation.SaveFile, to one UTF-8 file per day inside a per-type, per-month folder tree
 * under a base path. Each public Write method formats its block and hands it to one of two private
 * WriteLog overloads. The overloads differ only in whether a caller-chosen file name and subfolder
 * are added to the path. Every step swallows exceptions, so a logging failure never reaches the
 * caller and nothing reports whether the write happened.
 */
namespace RedisService
{
    using System;
    using System.Collections;
    using System.Text;

    public class Log
    {
        private object lockHelper = new object();

        /// <summary>
        /// Shared instance returned by GetIns(); it is built once per AppDomain with the
        /// DeviceService\Driver\ folder under the application base directory as its root.
        /// </summary>
        private static Log _instance = new Log();

        /// <summary>
        /// 保存路径
        /// </summary>
        private string LogPath = AppDomain.CurrentDomain.BaseDirectory + "DeviceService\\Driver\\";

        public static Log GetIns()
        {
            return _instance;
        }

        public static Log GetIns(string strLogPath)
        {
            // Builds a new Log on each call instead of caching one per path; instances hold no
            // open files, so several aimed at one folder still share FilesOperation's static lock.
            return new Log(strLogPath);
        }

        public Log() : this(AppDomain.CurrentDomain.BaseDirectory + "DeviceService\\Driver\\") { }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="strLogPath">路径</param>
        public Log(string strLogPath)
        {
            LogPath = strLogPath;
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="LogStr">日志信息</param>
        private void WriteLog(string LogStr, LogType logType)
        {
            try
            {
                // For LogType.Error the file becomes
                // <LogPath>\Log\Error\<yyyyMM>\<yyyy-MM-dd>.log, so a new folder starts each month
                // and a new file each day, both taken from the local clock.
                string path = LogPath;
                // Every LogType gets its own folder, named after the value.
                path += "\\Log\\" + logType + "\\";
                path = path + DateTime.Now.ToString("yyyyMM") + "\\";
                string fileName = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FilesOperation fop = new FilesOperation();
                // The bool from SaveFile is discarded, so a failed write is lost without notice.
                fop.SaveFile(path, fileName, LogStr, "UTF-8");
            }
            catch
            {

            }

        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="LogStr">日志信息</param>
        /// <param name="LogFileName">日志文件名称</param>
        /// <param name="LogFilePath">日志文件夹名称</param>
        private void WriteLog(string LogStr, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                string path = LogPath;
                // A null LogFilePath adds no subfolder; otherwise it sits between the type folder
                // and the month folder. Example: LogType.System, LogFileName "Press" and
                // LogFilePath "A" give <LogPath>\Log\System\A\<yyyyMM>\Press_<yyyy-MM-dd>.log.
                path += "\\Log\\" + logType + "\\" + (LogFilePath == null ? "" : LogFilePath + "\\");
                path = path + DateTime.Now.ToString("yyyyMM") + "\\";
                // The date and ".log" are always added after LogFileName, so a name passed as
                // "x.log" produces "x.log_<yyyy-MM-dd>.log".
                string fileName = LogFileName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FilesOperation fop = new FilesOperation();
                fop.SaveFile(path, fileName, LogStr, "UTF-8");
            }
            catch
            {

            }
        }

        /// <summary>
        /// 生成错误日志 (Error)
        /// </summary>
        public void WriteErrorLog(Exception ex)
        {
            // Defaults to Error, so the block goes under Log\Error.
            WriteErrorLog(ex, LogType.Error);
        }

        /// <summary>
        /// 生成错误日志
        /// </summary>
        /// <param name="ex"></param>
        public void WriteErrorLog(Exception ex, LogType logType)
        {
            try
            {
                var now = DateTime.Now;
                // Milliseconds are not zero-padded: 7 ms prints as ":7" and 123 ms as ":123".
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                // GetBaseException follows InnerException to the innermost exception, so the root
                // cause is written first; for an exception without an inner one, these two lines
                // repeat the Message and StackTrace written further down.
                sb.AppendFormat("{0} Error Msg：{1}", time, ex.GetBaseException().Message);
                sb.AppendLine();
                sb.AppendFormat("{0} Stack：{1}", time, ex.GetBaseException().StackTrace);
                sb.AppendLine();
                // Records the LogType name, which also chose the folder the block lands in.
                sb.AppendFormat("{0} Ect：{1}", time, logType);
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", time, ex.Message.ToString());
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", time, ex.Source);
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", time, ex.StackTrace);
                sb.AppendLine();
                sb.AppendLine("----------------------------------");
                this.WriteLog(sb.ToString(), logType);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 生成错误日志
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="LogFileName">日志文件名称(带扩展名)</param>
        /// <param name="LogFilePath">日志文件夹名称</param>
        public void WriteErrorLog(Exception ex, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                var now = DateTime.Now;
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                sb.AppendFormat("{0} Error Msg：{1}", time, ex.GetBaseException().Message);
                sb.AppendLine();
                sb.AppendFormat("{0} Stack：{1}", time, ex.GetBaseException().StackTrace);
                sb.AppendLine();
                sb.AppendFormat("{0} Ect：{1}", time, logType);
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", time, ex.Message.ToString());
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", time, ex.Source);
                sb.AppendLine();
                sb.AppendFormat("{0} {1}", time, ex.StackTrace);
                sb.AppendLine();
                sb.AppendLine("----------------------------------");
                this.WriteLog(sb.ToString(), logType, LogFileName, LogFilePath);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 读写日志 (System)
        /// </summary>
        public void WriteReadmeLog(ArrayList arrMsg)
        {
            // Defaults to System, so these lines go under Log\System.
            WriteReadmeLog(arrMsg, LogType.System);
        }

        /// <summary>
        /// 读写日志
        /// </summary>
        /// <param name="arrMsg">数组消息</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType)
        {
            try
            {
                var now = DateTime.Now;
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                // Every item shares the one timestamp taken above, and each is rendered by string
                // formatting, so a null item yields an empty message after the time; a null arrMsg
                // throws here and is swallowed, and nothing is written.
                foreach (var item in arrMsg)
                {
                    sb.AppendFormat("{0} {1}", time, item);
                    sb.AppendLine();
                }
                sb.AppendLine("----------------------------------");
                this.WriteLog(sb.ToString(), logType);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 读写日志
        /// </summary>
        /// <param name="arrMsg">数组消息</param>
        /// <param name="LogFileName">日志文件名称(带扩展名)</param>
        /// <param name="LogFilePath">日志文件夹名称</param>
        public void WriteReadmeLog(ArrayList arrMsg, LogType logType, string LogFileName, string LogFilePath = null)
        {
            try
            {
                var now = DateTime.Now;
                string time = "[" + now.ToString("yyyy-MM-dd HH:mm:ss:") + now.Millisecond.ToString() + "] ";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                foreach (var item in arrMsg)
                {
                    sb.AppendFormat("{0} {1}", time, item);
                    sb.AppendLine();
                }
                sb.AppendLine("----------------------------------");
                this.WriteLog(sb.ToString(), logType, LogFileName, LogFilePath);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only the names select a folder; the numeric values are not used in the path. Holds the
        /// values of every caller of the project's one logger.
        /// </summary>
        public enum LogType
        {
            System = 0,
            Error = 10,
            SqlError = 20,
            DataChange, Handshake, Parts, ServerInfo, Modbus, PostData, 高抛异常, 错误日志,
            Server, Debug, Database, Business, EveryCycle, Fault, CreateMaterialBarcode, L50, L10,
            Message_50, 总重量站, Warn, ProgramEx, Attention, Exception, Operation, User, PLC数据交互,
            NLog, ADMIN_OPERATION, Task, Default, 生产工单, DEV_LOG, 窗口日志, SYS, 插件加载错误信息_10,
            MenuAuthority, ERROR, DEBUG
        }
    }
}
