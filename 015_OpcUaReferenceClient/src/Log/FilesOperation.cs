/*
 * File helpers used by Log. SaveFile appends text to a file under a lock, creating its directory
 * first; it concatenates path and fileName directly, so path must end with a separator.
 * copyDirectory and copyFile copy a folder tree recursively, overwriting files that already exist
 * in the destination.
 */
using System;
using System.Text;
using System.IO;

namespace Opc.Ua.Reference.Client.Log
{
    /// <summary>
    /// 文件操作
    /// </summary>
    class FilesOperation
    {
        /// <summary>
        /// Per-instance lock; Log creates a new FilesOperation for every write, so concurrent log
        /// writes are serialized by Log's static lock instead.
        /// </summary>
        object lockHelper = new object();
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            try
            {
                bool _Return = false;
                lock (lockHelper)
                {
                    try
                    {
                        // Creates the folder if it is absent; FileMode.Append then creates the
                        // file or positions at its end.
                        CreateDirectory(path);
                        using (FileStream fileStream = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            // The encoding name is resolved with Encoding.GetEncoding, so an
                            // unknown name throws. That exception, like any I/O error, is
                            // swallowed by the inner catch and nothing is written.
                            using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.GetEncoding(encoding)))
                            {
                                streamWriter.Write(content);
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                    }
                }
                return _Return;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    //创建文件夹
                    Directory.CreateDirectory(path);
                }
                else
                {
                    // Returns true only when it created the folder; an existing folder gives
                    // false, and so does an exception.
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sourceDirectory">复制文件夹目录</param>
        /// <param name="destDirectory">被复制文件夹目录</param>
        public static void copyDirectory(string sourceDirectory, string destDirectory)
        {
            //判断原始目录是否存在
            if (!Directory.Exists(sourceDirectory))
                Directory.CreateDirectory(sourceDirectory);
            //判断目标目录是否存在，不存在则自动创建
            if (!Directory.Exists(destDirectory))
                Directory.CreateDirectory(destDirectory);
            //复制文件到目标目录
            copyFile(sourceDirectory, destDirectory);
            //读取源目录下所有文件夹
            string[] sourceDirectoryDir = Directory.GetDirectories(sourceDirectory);
            // Each subfolder path has the source prefix cut off by length and is appended to the
            // destination, then copied recursively. A missing source folder is created first, so
            // it yields an empty destination tree.
            foreach (string sd in sourceDirectoryDir)
            {
                string destDirectoryDir = destDirectory + "\\" + sd.Substring(sourceDirectory.Length);
                copyDirectory(sd, destDirectoryDir);
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="sourceDirectory">复制文件目录</param>
        /// <param name="destDirectory">被复制文件目录</param>
        public static void copyFile(string sourceDirectory, string destDirectory)
        {
            //读取需要复制文件目录下所有文件
            string[] files = Directory.GetFiles(sourceDirectory);
            foreach (string file in files)
            {
                // Destination name is the destination folder plus the file's part after the source
                // path. Existing files are replaced by the overwrite copy; new ones are copied
                // plainly.
                string destDirectoryFile = destDirectory + "\\" + file.Substring(sourceDirectory.Length);
                if (File.Exists(destDirectoryFile))
                {
                    File.Copy(file, destDirectoryFile, true);
                }
                else
                {
                    File.Copy(file, destDirectoryFile);
                }
            }
        }
    }
}
