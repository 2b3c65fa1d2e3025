namespace ComponentParts.IComposeEvent
{
    /// <summary>A value the host hands to its parts, asked for without arguments.</summary>
    public delegate object ActionReturnEventArgs();

    /// <summary>A value the host hands to its parts, asked for with a flag (CheckDog(true) sets, CheckDog(false) reads).</summary>
    public delegate object ActionReturnParamsEventArgs(bool Params);
}
