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

        // What a click on ccSRun asks for: start (run), the manual window, pause and its end,
        // the settings.
        Start = Running,
        运行 = Running,
        ReturnToChar = Manual,
        PauseCancel = 6,
        Settings = 7
    }
}
