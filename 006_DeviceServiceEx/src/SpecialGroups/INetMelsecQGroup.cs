/*
 * Declares reading bytes, writing bytes and writing bits for a list of items, with each request
 * method paired with its own completion event of one shared handler type.
 */
using DeviceServiceEx.Device;
using static DeviceServiceEx.NetWork.ReceiveEvent;
using System.Collections.Generic;


namespace DeviceServiceEx.SpecialGroups
{
    public interface INetMelsecQGroup
    {
        event PLCRespondHandler ReadRandomByteDataComplete;
        void ReadRandomByte(List<Item> ItemValues, int TransactionID);

        event PLCRespondHandler WriteRandomByteDataComplete;
        void WriteRandomByte(List<Item> ItemValues, int TransactionID);

        event PLCRespondHandler WriteRandomBitDataComplete;
        void WriteRandomBit(List<Item> ItemValues, int TransactionID);
    }
}
