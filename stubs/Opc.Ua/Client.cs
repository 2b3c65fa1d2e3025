// Stand-in for the OPC UA SDK's client (namespace Opc.Ua.Client): only the members that
// 015_OpcUaReferenceClient calls, written from those calls, working on an InMemoryServer found by URL.
// Not the OPC Foundation's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua.Client
{
    public class KeepAliveEventArgs : EventArgs
    {
        public ServiceResult Status { get; }
        public DateTime CurrentTime { get; }
        public KeepAliveEventArgs(ServiceResult status, DateTime currentTime) { Status = status; CurrentTime = currentTime; }
    }

    public delegate void KeepAliveEventHandler(Session session, KeepAliveEventArgs e);

    /// <summary>A session with the in-memory server at the endpoint's URL; every 5 s it checks that the server
    /// still runs and raises KeepAlive with Good or BadServerNotConnected.</summary>
    public class Session
    {
        private InMemoryServer server;
        private readonly string url;
        private readonly Timer keepAliveTimer;
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private bool closed;

        public event KeepAliveEventHandler KeepAlive;
        private const int KeepAliveInterval = 5000;
        public NodeCache NodeCache { get; }
        public IEnumerable<Subscription> Subscriptions { get { lock (subscriptions) return subscriptions.ToList(); } }

        private Session(string url)
        {
            this.url = url;
            server = InMemoryServer.At(url);
            NodeCache = new NodeCache(this);
            keepAliveTimer = new Timer(_ => OnKeepAlive(), null, KeepAliveInterval, KeepAliveInterval);
        }

        public static Task<Session> Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, bool updateBeforeConnect,
            bool checkDomain, string sessionName, uint sessionTimeout, IUserIdentity identity, IList<string> preferredLocales)
        {
            if (endpoint.Description == null) throw new ServiceResultException(StatusCodes.BadNotConnected);
            return Task.Run(() => new Session(endpoint.Description.EndpointUrl));
        }

        private void OnKeepAlive()
        {
            bool running = server.Running;
            KeepAlive?.Invoke(this, new KeepAliveEventArgs(running ? ServiceResult.Good : new ServiceResult(StatusCodes.BadServerNotConnected), DateTime.Now));
        }

        /// <summary>The server to serve a call; a closed session or a stopped server fails the call.</summary>
        internal InMemoryServer Server
        {
            get
            {
                if (closed) throw new ServiceResultException(StatusCodes.BadSessionClosed);
                if (!server.Running) throw new ServiceResultException(StatusCodes.BadServerNotConnected);
                return server;
            }
        }

        /// <summary>Attaches the session to the server now running at its URL (throws if there is none).</summary>
        internal void Reconnect() => server = InMemoryServer.At(url);

        public void Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode,
            BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            InMemoryServer s = Server;
            results = new BrowseResultCollection();
            results.AddRange(nodesToBrowse.Select(s.Browse));
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        /// <summary>The server hands out no continuation points, so every one given here is invalid.</summary>
        public void BrowseNext(RequestHeader requestHeader, bool releaseContinuationPoints, ByteStringCollection continuationPoints,
            out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            _ = Server;
            results = new BrowseResultCollection();
            results.AddRange(continuationPoints.Select(c => new BrowseResult { StatusCode = StatusCodes.BadContinuationPointInvalid }));
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        public void Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead,
            out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos)
        {
            InMemoryServer s = Server;
            values = new DataValueCollection();
            values.AddRange(nodesToRead.Select(s.Read));
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        public void Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            InMemoryServer s = Server;
            results = new StatusCodeCollection();
            results.AddRange(nodesToWrite.Select(s.Write));
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        public void AddSubscription(Subscription subscription)
        {
            subscription.Session = this;
            lock (subscriptions) subscriptions.Add(subscription);
        }

        public bool RemoveSubscription(Subscription subscription)
        {
            subscription?.Stop();
            lock (subscriptions) return subscriptions.Remove(subscription);
        }

        public void Close(int timeout)
        {
            closed = true;
            keepAliveTimer.Dispose();
            foreach (Subscription subscription in Subscriptions) subscription.Stop();
        }
    }

    /// <summary>Finds nodes on the session's server.</summary>
    public class NodeCache
    {
        private readonly Session session;
        internal NodeCache(Session session) { this.session = session; }
        public INode Find(ExpandedNodeId nodeId) => session.Server.Find((NodeId)nodeId);
    }

    /// <summary>Retries Reconnect every reconnectPeriod ms until the server at the session's URL answers,
    /// then calls callback with this handler as the sender.</summary>
    public class SessionReconnectHandler : IDisposable
    {
        private Timer timer;
        public Session Session { get; private set; }

        public void BeginReconnect(Session session, int reconnectPeriod, EventHandler callback)
        {
            Session = session;
            timer = new Timer(_ =>
            {
                try { session.Reconnect(); }
                catch (ServiceResultException) { return; }
                Dispose();
                callback(this, EventArgs.Empty);
            }, null, reconnectPeriod, reconnectPeriod);
        }

        public void Dispose() => timer?.Dispose();
    }

    public static class ClientBase
    {
        /// <summary>Throws unless the response holds one result per request.</summary>
        public static void ValidateResponse(IList response, IList request)
        {
            if (response == null || response.Count != request.Count) throw new ServiceResultException(StatusCodes.BadUnexpectedError);
        }

        /// <summary>Diagnostics may be empty; otherwise one per request.</summary>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            if (response != null && response.Count > 0 && response.Count != request.Count) throw new ServiceResultException(StatusCodes.BadUnexpectedError);
        }
    }

    public static class CoreClientUtils
    {
        /// <summary>Asks the server for its endpoints and takes a secured one when asked and offered, else one without security.</summary>
        public static EndpointDescription SelectEndpoint(string discoveryUrl, bool useSecurity, int operationTimeout)
        {
            EndpointDescriptionCollection endpoints = DiscoveryClient.Create(new Uri(discoveryUrl)).GetEndpoints(null);
            return endpoints.Where(e => useSecurity ? e.SecurityMode != MessageSecurityMode.None : e.SecurityMode == MessageSecurityMode.None)
                .OrderByDescending(e => e.SecurityLevel).FirstOrDefault() ?? endpoints.FirstOrDefault();
        }
    }

    public class MonitoredItemNotification
    {
        public DataValue Value { get; set; }
    }

    public class MonitoredItemStatus
    {
        /// <summary>Null until the item is created on the server, then Good or the server's refusal.</summary>
        public ServiceResult Error { get; internal set; }
    }

    public class MonitoredItemNotificationEventArgs : EventArgs { }

    public delegate void MonitoredItemNotificationEventHandler(MonitoredItem monitoredItem, MonitoredItemNotificationEventArgs e);

    public class MonitoredItem
    {
        public NodeId StartNodeId { get; set; }
        public uint AttributeId { get; set; }
        public string DisplayName { get; set; }
        public MonitoringMode MonitoringMode { get; set; }
        public int SamplingInterval { get; set; }
        public uint QueueSize { get; set; }
        public bool DiscardOldest { get; set; }
        public object Handle { get; set; }
        public MonitoredItemStatus Status { get; } = new MonitoredItemStatus();
        public object LastValue { get; private set; }
        public event MonitoredItemNotificationEventHandler Notification;
        internal bool Created;

        /// <summary>Reports the value read from the server when it differs from the last one reported.</summary>
        internal void Sample(InMemoryServer server)
        {
            DataValue value = server.Read(new ReadValueId { NodeId = StartNodeId, AttributeId = AttributeId });
            DataValue last = (LastValue as MonitoredItemNotification)?.Value;
            if (last != null && Equals(last.Value, value.Value) && last.StatusCode == value.StatusCode) return;
            LastValue = new MonitoredItemNotification { Value = value };
            Notification?.Invoke(this, new MonitoredItemNotificationEventArgs());
        }
    }

    /// <summary>Every PublishingInterval ms, while publishing is enabled, samples its reporting items on the
    /// session's server and raises their notifications (the first publish reports each item's value).</summary>
    public class Subscription
    {
        private Timer timer;
        private readonly List<MonitoredItem> items = new List<MonitoredItem>();
        public Session Session { get; internal set; }
        public bool PublishingEnabled { get; set; }
        public int PublishingInterval { get; set; }
        public uint KeepAliveCount { get; set; }
        public uint LifetimeCount { get; set; }
        public uint MaxNotificationsPerPublish { get; set; }
        public byte Priority { get; set; }

        public void Create()
        {
            _ = Session.Server;
            timer = new Timer(_ => Publish(), null, PublishingInterval, PublishingInterval);
        }

        public void AddItem(MonitoredItem monitoredItem) { lock (items) items.Add(monitoredItem); }

        /// <summary>Creates the added items on the server: an unknown node is refused with BadNodeIdUnknown.</summary>
        public void ApplyChanges()
        {
            InMemoryServer server = Session.Server;
            lock (items)
                foreach (MonitoredItem item in items.Where(i => !i.Created))
                {
                    item.Created = server.Find(item.StartNodeId) != null;
                    item.Status.Error = item.Created ? ServiceResult.Good : new ServiceResult(StatusCodes.BadNodeIdUnknown);
                }
        }

        private void Publish()
        {
            if (!PublishingEnabled) return;
            InMemoryServer server;
            try { server = Session.Server; }
            catch (ServiceResultException) { return; }
            lock (items)
                foreach (MonitoredItem item in items.Where(i => i.Created && i.MonitoringMode == MonitoringMode.Reporting))
                    item.Sample(server);
        }

        internal void Stop() => timer?.Dispose();
    }
}
