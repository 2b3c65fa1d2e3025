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
        Error,

        // The click values 003 handles: start (run), the manual window, pause and its end,
        // settings.
        Start = Running,
        运行 = Running,
        ReturnToChar = Manual,
        PauseCancel = 6,
        Settings = 7
    }
}
