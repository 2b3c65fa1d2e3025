// 015 OPC UA client, driven as its caller would, against the stand-in in-memory server (stubs/Opc.Ua).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Opc.Ua;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Handshake;
using Xunit;

/// <summary>
/// Each test gets its own instance, so each builds a fresh in-memory server with a "Line" object
/// under the Objects folder, and Dispose closes the session, if Connect made one, before the
/// server.
/// </summary>
public class OpcUaTests : IDisposable
{
    /// <summary>
    /// Shared by all instances, and Interlocked.Increment hands each instance the next number, so
    /// the first server listens on 4841 and parallel tests never share a URL; 4840 itself is left
    /// to the README example.
    /// </summary>
    static int port = 4840;
    readonly string url = "opc.tcp://127.0.0.1:" + Interlocked.Increment(ref port) + "/Line";
    readonly InMemoryServer plc;
    readonly NodeId line;
    /// <summary>
    /// Stays null until Connect runs, which the ?. in Dispose allows for.
    /// </summary>
    OpcuaSession session;

    public OpcUaTests()
    {
        plc = new InMemoryServer(url);
        line = plc.Add(ObjectIds.ObjectsFolder, "Line");
    }

    public void Dispose() { session?.Dispose(); plc.Dispose(); }

    static void Until(Func<bool> done, string what)
    {
        // Polls every 20 ms at most 500 times (about 10 s), then checks once more so the assertion
        // reports the final state with the given message.
        for (int i = 0; i < 500 && !done(); i++) Thread.Sleep(20);
        Assert.True(done(), what);
    }

    /// <summary>The caller's part: make the session and connect; returns what ConnectComplete said.</summary>
    bool Connect(string serverUrl)
    {
        session = new OpcuaSession(new OpcuaConfig { config = new ApplicationConfiguration { ApplicationName = "WeighingLine" } },
            new Server { url = serverUrl }, "Line");
        // Null means no outcome yet; once Until has seen a value, connected.Value can be read.
        bool? connected = null;
        // Attached before Create, so an outcome raised while Create runs is seen too.
        session.ConnectComplete += ok => connected = ok;
        session.Create();
        Until(() => connected != null, "ConnectComplete raised");
        return connected.Value;
    }

    /// <summary>
    /// DisplayName repeats the node id; the handshake test passes serverHandle so its subscription
    /// callback can tell the four bits apart.
    /// </summary>
    static Item Point(string nodeId, int handle, int serverHandle = 0) =>
        new Item { NodeId = nodeId, ClientHandle = handle, ServerHandle = serverHandle, DisplayName = nodeId, SamplingInterval = 100 };

    [Fact]
    public void ReadmeExample_ConnectSubscribeWrite()
    {
        // README "OPC UA client (015)", from here
        var server = new InMemoryServer("opc.tcp://127.0.0.1:4840/Example"); // the stand-in's server: skip for a real one
        // Builds Objects/Line/Weight holding 0f, which the client addresses as
        // "ns=2;s=Line.Weight": the dotted path in namespace 2.
        server.Add(server.Add(ObjectIds.ObjectsFolder, "Line"), "Weight", 0f);

        var session = new OpcuaSession(new OpcuaConfig { config = new ApplicationConfiguration { ApplicationName = "WeighingLine" } },
            new Server { url = "opc.tcp://127.0.0.1:4840/Example" }, "Line");
        var connected = new TaskCompletionSource<bool>();
        session.ConnectComplete += ok => connected.TrySetResult(ok); // false: nothing answers at the URL
        session.Create();
        // The outcome is not checked here but in the try below, after the snippet ends.
        connected.Task.Wait(10000);

        var items = new List<Item> { new Item { NodeId = "ns=2;s=Line.Weight", ClientHandle = 1, DisplayName = "Weight" } };
        var changes = new BlockingCollection<object>();
        var subscription = new OpcuaSubscription(session, items, "Line", (values, name) => changes.Add(values[0].Value));

        IOpcuaGroup group = session.CreateGroup(items, "Line");
        var written = new TaskCompletionSource<bool>();
        group.AsyncWriteComplete += (values, handle) => written.TrySetResult(values[0].ResultID);
        items[0].Value = 12.5f;
        group.AsyncWrite(items.ToArray(), 1);
        // to here

        try
        {
            Assert.True(connected.Task.Result);
            Assert.True(written.Task.Wait(10000) && written.Task.Result);
            object value = null;
            // The initial 0f report can arrive before the written value, so values are taken until
            // 12.5f comes or 10 s pass with none.
            while (!Equals(value, 12.5f) && changes.TryTake(out value, 10000)) { }
            Assert.Equal(12.5f, value);
        }
        finally { session.Dispose(); server.Dispose(); }
    }

    [Fact]
    public void UnknownOrMalformedUrlGivesConnectCompleteFalse()
    {
        // Nothing listens on port 1, so the outcome is false and no underlying Session is kept; a
        // string that is no URL gives false as well.
        Assert.False(Connect("opc.tcp://127.0.0.1:1/NoServer"));
        Assert.Null(session.Session);
        Assert.False(Connect("not a url"));
    }

    [Fact]
    public void BrowseNodeBuildsTheTreeFromTheObjectsFolder()
    {
        // Tree built: Objects, then Line, then Scale1 (holding Weight) and Start; Line is the only
        // child of Objects.
        NodeId scale = plc.Add(line, "Scale1");
        plc.Add(scale, "Weight", 12.5f);
        plc.Add(line, "Start", false);
        Assert.True(Connect(url));

        OpcuaNode root = session.BrowseNode();

        Assert.Equal("Objects", root.DisplayNameEx);
        OpcuaNode lineNode = Assert.Single(root.OpcuaNodes);
        // Children come back in the order they were added, so Start, the variable, is second;
        // BrowseNameEx carries the namespace prefix, as in "2:Weight".
        Assert.Equal(new[] { "ns=2;s=Line.Scale1", "ns=2;s=Line.Start" }, lineNode.OpcuaNodes.Select(n => n.NodeIdEx));
        Assert.Equal(NodeClass.Variable, lineNode.OpcuaNodes[1].NodeClass);
        OpcuaNode weight = Assert.Single(lineNode.OpcuaNodes[0].OpcuaNodes);
        Assert.Equal("2:Weight", weight.BrowseNameEx);
        Assert.Empty(weight.OpcuaNodes);
    }

    [Fact]
    public void SubscriptionSkipsAnUnknownNodeAndReportsTheOthersChanges()
    {
        NodeId weight = plc.Add(line, "Weight", 0f);
        Assert.True(Connect(url));
        var changes = new List<(object value, bool good, object name)>();
        var items = new List<Item> { Point("ns=2;s=Line.Missing", 1), Point("ns=2;s=Line.Weight", 2) };

        // The lock is there because the callback can run on another thread while Until reads the
        // count; Missing is never reported, so both changes, 0f then 12.5f, carry Weight's name.
        var subscription = new OpcuaSubscription(session, items, "Line", (values, name) => { lock (changes) changes.Add((values[0].Value, values[0].ResultID, name)); });
        Until(() => changes.Count == 1, "initial value reported");
        plc.SetValue(weight, 12.5f);
        Until(() => changes.Count == 2, "change reported");

        Assert.Equal(new object[] { 0f, 12.5f }, changes.Select(c => c.value));
        Assert.All(changes, c => Assert.True(c.good));
        Assert.All(changes, c => Assert.Equal("ns=2;s=Line.Weight", c.name));
    }

    [Fact]
    public void GroupWriteReportsTypeMismatchPerItemAndAClosedSessionForAll()
    {
        NodeId start = plc.Add(line, "Start", false);
        NodeId speed = plc.Add(line, "Speed", (short)0);
        Assert.True(Connect(url));
        var items = new List<Item> { Point("ns=2;s=Line.Start", 1), Point("ns=2;s=Line.Speed", 2) };
        IOpcuaGroup group = session.CreateGroup(new Group { Name = "Line", Items = items });
        var done = new List<(Item[] values, object handle)>();
        group.AsyncWriteComplete += (values, handle) => { lock (done) done.Add((values, handle)); };

        items[0].Value = true;
        // Boxed as int while the node holds an Int16, so that item alone fails: ResultID comes
        // back true then false, and Speed keeps (short)0.
        items[1].Value = 30; // an int for an Int16 node
        group.AsyncWrite(items.ToArray(), 7);
        Until(() => done.Count == 1, "AsyncWriteComplete raised");

        // The handle passed to AsyncWrite comes back unchanged in AsyncWriteComplete.
        Assert.Equal(7, done[0].handle);
        Assert.Equal(new[] { true, false }, done[0].values.Select(v => v.ResultID));
        Assert.Equal(StatusCodes.BadTypeMismatch, done[0].values[1].StatusCode.Code);
        Assert.Equal(true, plc.GetValue(start));
        Assert.Equal((short)0, plc.GetValue(speed));

        // Even with the session closed, the write still raises AsyncWriteComplete, with ResultID
        // false.
        session.Dispose(); // a closed session fails the whole write
        group.AsyncWrite(items.Take(1).ToArray(), 8);
        Until(() => done.Count == 2, "AsyncWriteComplete raised after close");
        Assert.False(done[1].values[0].ResultID);
    }

    [Fact]
    public void PCRequestHandshakeRunsToDeviceActionCompleteWithThePlcPlayedOnTheServer()
    {
        string[] names = { "Start", "Request", "Receive", "Complete" };
        NodeId[] bits = names.Select(n => plc.Add(line, n, false)).ToArray();
        Assert.True(Connect(url));
        // Client and server handles both run 1 to 4 in the order of names.
        var items = names.Select((n, i) => Point("ns=2;s=Line." + n, i + 1, i + 1)).ToList();
        var handshake = new PCRequestHandshake(session, items, "Line");
        // The caller feeds the PLC's bits into the handshake from a subscription.
        new OpcuaSubscription(session, items, "Line", (values, name) =>
        {
            bool on = (bool)values[0].Value;
            // ServerHandle tells which bit changed: 1 Start, 2 Request, 3 Receive, 4 Complete.
            switch (values[0].ServerHandle)
            {
                case 1: handshake.handshakeValue.Start = on; break;
                case 2: handshake.handshakeValue.Request = on; break;
                case 3: handshake.handshakeValue.Receive = on; break;
                case 4: handshake.handshakeValue.Complete = on; break;
            }
        });
        var completed = new List<object>();
        handshake.DeviceActionComplete += (state, handle) => completed.Add(handle);
        // Reads the server's value directly, i.e. what the PC side last wrote.
        Func<int, bool> bit = i => (bool)plc.GetValue(bits[i]);

        // Sequence: the PC raises Start and Request; the PLC sets Receive and Complete; the PC
        // drops Request but reports nothing yet; the PLC clears both; the PC drops Start and
        // raises DeviceActionComplete with "weigh" as its handle.
        handshake.DeviceAction("weigh");
        Until(() => bit(0) && bit(1), "PC raised Start and Request");
        plc.SetValue(bits[2], true); // the PLC takes the request
        plc.SetValue(bits[3], true);
        Until(() => !bit(1), "PC dropped Request");
        Assert.Empty(completed);
        plc.SetValue(bits[2], false);
        plc.SetValue(bits[3], false);
        Until(() => completed.Count == 1 && !bit(0), "PC dropped Start and reported completion");

        Assert.Equal("weigh", completed[0]);
        Assert.False(handshake.handshakeControlValue.Start);
        Assert.False(handshake.handshakeControlValue.Request);
        handshake.Dispose();
    }
}
