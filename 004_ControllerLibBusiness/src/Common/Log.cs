using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// The controller's name for the project's one logger, RedisService.Log (010): Log.GetIns(),
    /// new Log() and Log.LogType are that logger's.
    /// </summary>
    public class Log : RedisService.Log
    {
    }

    /// <summary>
    /// Turns the rows of a DataTable into objects of T: each column fills the writable property of
    /// the same name (case ignored), converted to the property's type; DBNull leaves the default.
    /// </summary>
    public class ConvertHelper<T> where T : new()
    {
        public List<T> ConvertToList(DataTable dt)
        {
            var list = new List<T>();
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (PropertyInfo property in properties)
                {
                    if (!property.CanWrite || !dt.Columns.Contains(property.Name) || row[property.Name] == DBNull.Value) continue;
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(item, System.Convert.ChangeType(row[property.Name], type), null);
                }
                list.Add(item);
            }
            return list;
        }
    }
}
