namespace CommonControl
{
    /// <summary>
    /// Declaration order does not set priority. BoolMultiConvertEnum decides which state wins.
    /// </summary>
    public enum SRunEnum
    {
        Auto,
        Manual,
        Ready,
        Running,
        Pause,
        Error
    }
}
