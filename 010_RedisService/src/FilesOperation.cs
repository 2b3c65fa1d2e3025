/*
 * Appends text to files on the local disk and copies folder trees. SaveFile, which Log uses for
 * every entry, creates the target folder when needed and appends the text under one static lock,
 * so concurrent writers queue instead of interleaving; any failure is returned as false rather
 * than thrown. copyDirectory copies a folder's own files through copyFile, then recurses into each
 * subfolder, overwriting files that already exist at the destination.
 */
namespace RedisService
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// 操作文件
    /// </summary>
    internal class FilesOperation
    {
        /// <summary>
        /// One lock for every instance, so writes from Log.WriteLog calls on different threads, each
        /// through a fresh instance, take turns.
        /// </summary>
        private static object lockHelper = new object();

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="path">保存地址</param>
        /// <param name="fileName">文件名</param>
        /// <param name="content">文本内容</param>
        /// <param name="encoding">保存编码</param>
        /// <returns>是否成功</returns>
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            try
            {
                bool result = false;
                // The folder check, the stream open and the write all run inside the lock, so two
                // threads logging to the same day file never both hold it open for append.
                lock (lockHelper)
                {
                    // The result is ignored here: false means either that the folder already
                    // existed or that creating it failed, and in the second case the FileStream
                    // open below throws and lands in the catch.
                    this.CreateDirectory(path);
                    // path and fileName are joined by plain concatenation, so path must already
                    // end with a separator; FileMode.Append creates a missing file and otherwise
                    // adds to its end.
                    using (FileStream fs = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                    {
                        using (var sw = new StreamWriter(fs, Encoding.GetEncoding(encoding)))
                        {
                            sw.Write(content);
                        }
                    }
                    result = true;
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>是否成功</returns>
        public bool CreateDirectory(string path)
        {
            try
            {
                // Returns true only when this call created the folder; a folder that already
                // exists gives false, the same result as a failure.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else { return false; }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 根据传入路径复制文件夹
        /// </summary>
        /// <param name="sourceDirectory">源目录</param>
        /// <param name="destDirectory">目标地址</param>
        public static void copyDirectory(String sourceDirectory, String destDirectory)
        {
            if (!Directory.Exists(sourceDirectory))
            {
                // A missing source is created empty, so the copy then yields just an empty
                // destination folder instead of throwing.
                Directory.CreateDirectory(sourceDirectory);
            }
            //判断目标目录是否存在如果不存在则新建之
            if (!Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }
            copyFile(sourceDirectory, destDirectory);
            //连同子目录一起copy
            foreach (string childFolder in Directory.GetDirectories(sourceDirectory))
            {
                // The child keeps the part of its path after the source prefix, so the folder
                // shape is mirrored under destDirectory.
                String destChildFolder = destDirectory + @"\" + childFolder.Substring(sourceDirectory.Length);
                copyDirectory(childFolder, destChildFolder);
            }
        }

        /// <summary>
        /// 根据传入路径复制文件
        /// </summary>
        /// <param name="sourceDirectory">源目录</param>
        /// <param name="destDirectory">目标目录</param>
        public static void copyFile(String sourceDirectory, String destDirectory)
        {
            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                String destFile = destDirectory + @"\" + file.Substring(sourceDirectory.Length);
                // Both branches copy; the overwrite flag is passed only for an existing target,
                // because File.Copy without it throws when the target exists.
                if (File.Exists(destFile))
                {
                    File.Copy(file, destFile, true);
                }
                else
                {
                    File.Copy(file, destFile);
                }
            }
        }
    }
}
