using System;
using System.IO;

namespace Common
{
    public static class FilesOperation
    {
        /// <summary>The folder of Controller.dll (from its code base, not a shadow copy).</summary>
        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(new Uri(typeof(FilesOperation).Assembly.CodeBase).LocalPath); }
        }
    }
}
