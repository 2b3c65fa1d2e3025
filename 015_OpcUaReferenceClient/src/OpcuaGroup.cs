/*
 * Writes a batch of items to their OPC UA nodes on a pool thread through OPCsession.Session,
 * stores each node's write status on its Item, and reports the batch with the caller's handle
 * through AsyncWriteComplete. AsyncWrite never reads Items: it writes only the array it is given
 * and uses GroupName just as the log tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Opc.Ua.Client;
using Opc.Ua.Reference.Client.Device;
using Log = RedisService;

namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// OPC组: items written together through the session.
    /// </summary>
    public class OpcuaGroup : IOpcuaGroup
    {
        public OpcuaSession OPCsession { get; }
        public List<Item> Items { get; }
        public string GroupName { get; }

        public event Event.ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;

        public OpcuaGroup(OpcuaSession session, List<Item> Items, string GroupName)
        {
            this.OPCsession = session;
            this.Items = Items;
            this.GroupName = GroupName;
        }

        /// <summary>
        /// 异步写入: a write the session refuses as a whole marks every item Bad.
        /// </summary>
        public void AsyncWrite(Item[] items, object requestHandle)
        {
            // The method returns at once; the write and the event both run on a thread-pool
            // thread, not the caller's.
            Task.Run(() =>
            {
                try
                {
                    WriteValueCollection nodesToWrite = new WriteValueCollection();
                    nodesToWrite.AddRange(items.Select(v => new WriteValue { NodeId = v.NodeId, AttributeId = Attributes.Value, Value = new DataValue { Value = v.Value } }));
                    OPCsession.Session.Write(null, nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);
                    // A missing result list, or one whose count differs from the request, throws
                    // here, so the loop can index results by item position; the throw falls into
                    // the catch and marks every item Bad.
                    ClientBase.ValidateResponse(results, nodesToWrite);
                    for (int ii = 0; ii < items.Length; ii++)
                    {
                        items[ii].StatusCode = results[ii];
                        items[ii].ResultID = StatusCode.IsGood(results[ii]);
                    }
                }
                catch (Exception ex)
                {
                    Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error, GroupName);
                    foreach (Item v in items)
                    {
                        v.StatusCode = ex is ServiceResultException sre ? sre.StatusCode : StatusCodes.BadUnexpectedError;
                        v.ResultID = false;
                    }
                }
                // This is outside the try, so handlers hear of success and failure alike; an
                // exception thrown by a handler is not caught.
                AsyncWriteComplete?.Invoke(items, requestHandle);
            });
        }
    }
}
