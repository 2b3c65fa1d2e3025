using System;
using System.Collections.Concurrent;

namespace MIMETIA.Interface
{
    /// <summary>
    /// One point of a device: the server raises Read/Write with a time, the driver serves it and clears the flag.
    /// </summary>
    public interface ISubNode
    {
        ushort NodeId { get; set; }
        TypeCode DataType { get; set; }
        object Value { get; set; }
        object WriteValue { get; set; }
        bool Read { get; set; }
        bool Write { get; set; }
        long ReadTimeline { get; set; }
        long ReadTimeSpan { get; set; }
        long WriteTimeSpan { get; set; }
        long Timestamp { get; set; }
    }

    /// <summary>
    /// One device of SubView.xml and its points.
    /// </summary>
    public interface ISubDevice
    {
        byte DeviceNo { get; set; }
        bool[] OperationFlag { get; set; }
        ConcurrentBag<ISubNode> SubItems { get; set; }
        ConcurrentBag<ISubNode> SystemItems { get; set; }
    }

    /// <summary>
    /// Base of every device driver's server.
    /// </summary>
    public class SubServer
    {
    }

    /// <summary>
    /// SubView.xml DeviceType (declaration order from 0).
    /// </summary>
    public enum ISubDeviceType
    {
        Fatek,
        Mitsubishi_Q
    }

    /// <summary>
    /// Index into ISubDevice.OperationFlag.
    /// </summary>
    public enum ISubOperationFlag
    {
        ServerOperatoin,
        ClientOperatoin
    }
}

namespace MIMETIA.Interface.SubEnum
{
    /// <summary>
    /// First byte of a request to the reference server (declaration order from 0).
    /// </summary>
    public enum EComCode : byte
    {
        Scription,
        ReadData,
        WriteData
    }

    public enum StatusCode
    {
        Good,
        Bad
    }
}
