using System;
using System.IO;
using System.Xml.Serialization;
using Common;

namespace ControllerLib.Business.Convert
{
    /// <summary>XmlSerializer helpers: copies of objects, and objects read from XML files.</summary>
    public static class XMLConvert
    {
        /// <summary>A copy of obj that shares nothing with it (through XmlSerializer); null stays null.</summary>
        public static T DeepCopy<T>(T obj)
        {
            if (obj == null) return default(T);
            var serializer = new XmlSerializer(typeof(T));
            using (var buffer = new MemoryStream())
            {
                serializer.Serialize(buffer, obj);
                buffer.Position = 0;
                return (T)serializer.Deserialize(buffer);
            }
        }

        /// <summary>The object that the XML file at path holds (for instance a List&lt;DeviceService&gt;);
        /// null, logged, when the file is missing or does not hold a T.</summary>
        public static T XMLFileConvertClass<T>(string path)
        {
            try
            {
                using (var reader = new StreamReader(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return default(T);
            }
        }
    }
}
