namespace FormSystem.Common
{
    /// <summary>Date formats the SQL text uses.</summary>
    public static class DateFormatConst
    {
        /// <summary>Date-time literal format that SQL Server reads the same in every language.</summary>
        public const string DBDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
