/*
 * Wraps one OPC UA client session for a configured server: it connects, keeps the connection
 * alive, reconnects after communication errors, browses the address space and hands out monitoring
 * groups bound to itself. Connect or ConnectSync discovers an endpoint, creates the Session and
 * hooks Session_KeepAlive. A bad keep-alive starts a SessionReconnectHandler, and
 * Server_ReconnectComplete later swaps in the handler's session. m_session and m_reconnectHandler
 * are the shared state, and InternalDisconnect clears both before every new connect and on
 * Dispose. BrowseNode only works after a connect has set m_session. Status changes go to the
 * handshake log through DoUpdateStatus, and failures are written to the error log instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using Log = RedisService;
using Opc.Ua.Configuration;
using System.Collections;
using System.IO;

namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// 设备通讯连接类
    /// </summary>
    public class OpcuaSession : IDisposable
    {
        /// <summary>
        /// The default timeout for a UA session.
        /// </summary>
        public static readonly uint DefaultSessionTimeout = 30*1000;


        /// <summary>
        /// Measured in seconds: Session_KeepAlive multiplies ReconnectPeriod by 1000 before passing
        /// it to BeginReconnect, so the default of 10 becomes 10000 ms.
        /// </summary>
        public static readonly int DefaultReconnectPeriod = 10; //连接超时时间，10s


        /// <summary>
        /// Milliseconds, passed as the discovery timeout to CoreClientUtils.SelectEndpoint in
        /// ConnectSync through DiscoverTimeout.
        /// </summary>
        public static readonly int DefaultDiscoverTimeout = 30 * 1000;

        /// <summary>
        /// Non-null only while a reconnect is in progress; it is set in Session_KeepAlive and
        /// cleared in Server_ReconnectComplete and InternalDisconnect, so at most one reconnect
        /// runs at a time.
        /// </summary>
        private SessionReconnectHandler m_reconnectHandler;

        /// <summary>
        /// The live session, replaced on connect and on reconnect and set to null by
        /// InternalDisconnect; keep-alive callbacks from any other session object are ignored by
        /// comparing against this field.
        /// </summary>
        public Session m_session;

        /// <summary>
        /// ExpandNode builds one BrowseDescription per entry, so with the single
        /// HierarchicalReferences entry each browse request holds exactly one operation.
        /// </summary>
        private NodeId[] m_referenceTypeIds;

        private NodeId m_rootId;

        /// <summary>
        /// Zero means no timeout was given at construction; the connect methods then fall back to
        /// DefaultSessionTimeout (30000 ms).
        /// </summary>
        private uint m_sessionTimeout;

        /// <summary>
        /// opc ua 配置
        /// </summary>
        public OpcuaConfig opcuaConfig { get; }

        /// <summary>
        /// 服务器信息m_server;
        /// </summary>
        public Device.Server server { get; }

        /// <summary>
        /// 会话名称
        /// </summary>
        public string SessionName { get; set; }

        /// <summary>
        /// Gets the current user identity.
        /// </summary>
        /// <value>The current user identity.</value>
        public IUserIdentity UserIdentity { get; set; }


        /// <summary>
        /// Gets or sets the preferred locales.
        /// </summary>
        /// <value>The preferred locales.</value>
        public string[] PreferredLocales { get; set; }

        /// <summary>
        /// ReconnectPeriod
        /// </summary>
        public int ReconnectPeriod { get; set; } = DefaultReconnectPeriod;

        /// <summary>
        /// DiscoverTimeout
        /// </summary>
        public int DiscoverTimeout { get; set; } = DefaultDiscoverTimeout;


        /// <summary>
        /// m_session
        /// </summary>
        public Session Session
        {
            get => m_session;
        }


        public delegate void SessionEventArgs(bool Status);
        /// <summary>
        /// Raised with true by ConnectSync and Create after a successful connect, and with false by
        /// Create when connecting throws.
        /// </summary>
        public event SessionEventArgs ConnectComplete;

        public delegate void KeepAliveStatusArgs(bool Status);
        /// <summary>
        /// Raised only for keep-alives whose status is good, because bad statuses return earlier in
        /// Session_KeepAlive.
        /// </summary>
        public event KeepAliveStatusArgs SessionKeepAlive;



        /// <summary>
        /// DisableDomainCheck
        /// </summary>
        public bool DisableDomainCheck { get; set; } = false;


        /// <summary>
        /// 创建 session
        /// </summary>
        /// <param name="opcuaConfig"></param>
        /// <param name="server"></param>
        /// <param name="SessionName"></param>
        public OpcuaSession(OpcuaConfig opcuaConfig, Device.Server server, string SessionName = "")
        {
            try
            {
                // An empty SessionName makes the connect methods use the application name from the
                // configuration as the session name.
                this.SessionName = SessionName;
                //Browse
                m_rootId = ObjectIds.ObjectsFolder;
                // Browsing starts at the standard Objects folder and follows hierarchical
                // references and their subtypes.
                m_referenceTypeIds = new NodeId[] { ReferenceTypeIds.HierarchicalReferences };
                this.opcuaConfig = opcuaConfig;
                this.server = server;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 创建 session
        /// </summary>
        /// <param name="opcuaConfig"></param>
        /// <param name="server"></param>
        /// <param name="sessionTimeout"></param>
        public OpcuaSession(OpcuaConfig opcuaConfig, Device.Server server, uint sessionTimeout)
        {
            try
            {
                // This constructor leaves SessionName null, so the connect methods name the
                // session after the configured application.
                m_sessionTimeout = sessionTimeout;
                //Browse
                m_rootId = ObjectIds.ObjectsFolder;
                m_referenceTypeIds = new NodeId[] { ReferenceTypeIds.HierarchicalReferences };
                this.opcuaConfig = opcuaConfig;
                this.server = server;
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        #region browseNode
        /// <summary>
        /// 搜索节点
        /// </summary>
        /// <returns></returns>
        public OpcuaNode BrowseNode()
        {

            // Looks the root up in the session's node cache, so a session must already be
            // connected; if the node is not found the method returns null.
            INode node = m_session.NodeCache.Find(m_rootId) as INode;
            OpcuaNode root = null;
            if (node != null)
            {
                ReferenceDescription reference = new ReferenceDescription();
                reference.NodeId = node.NodeId;
                reference.NodeClass = node.NodeClass;
                reference.BrowseName = node.BrowseName;
                reference.DisplayName = node.DisplayName;
                reference.TypeDefinition = node.TypeDefinitionId;
                root = new OpcuaNode();
                root.OpcuaNodes = new List<OpcuaNode>();
                root.NodeClass = reference.NodeClass;
                root.NodeId = reference.NodeId;
                root.BrowseName = reference.BrowseName;
                root.DisplayName = reference.DisplayName;

                // The Ex properties hold string forms of the NodeId, BrowseName and DisplayName
                // next to the original typed values.
                root.NodeIdEx = reference.NodeId.ToString();
                root.BrowseNameEx = reference.BrowseName.ToString();
                root.DisplayNameEx = reference.DisplayName.ToString();

                root.Reference = reference;
                // Fills root.OpcuaNodes recursively, so the whole tree below the Objects folder is
                // browsed before BrowseNode returns.
                ExpandNode(reference, root);
            }
            return root;
        }

        /// <summary>
        /// 展开节点
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="opcuaNode"></param>
        private void ExpandNode(ReferenceDescription reference, OpcuaNode opcuaNode)
        {
            BrowseDescriptionCollection nodesToBrowse = new BrowseDescriptionCollection();

            // Builds one forward browse operation per reference type; with a null reference the
            // operation starts at m_rootId, otherwise at the reference's node.
            for (int ii = 0; ii < m_referenceTypeIds.Length; ii++)
            {
                BrowseDescription nodeToBrowse = new BrowseDescription();

                nodeToBrowse.NodeId = m_rootId;
                nodeToBrowse.BrowseDirection = BrowseDirection.Forward;
                nodeToBrowse.ReferenceTypeId = m_referenceTypeIds[ii];
                nodeToBrowse.IncludeSubtypes = true;
                // A mask of 0 returns children of every node class, and BrowseResultMask.All fills
                // in every field of each ReferenceDescription, including the display and browse
                // names copied below.
                nodeToBrowse.NodeClassMask = 0;
                nodeToBrowse.ResultMask = (uint)BrowseResultMask.All;
                if (reference != null)
                {
                    nodeToBrowse.NodeId = (NodeId)reference.NodeId;
                }
                nodesToBrowse.Add(nodeToBrowse);
            }

            // Passing false for throwOnError has no effect inside BrowseReferences; errors for
            // single operations are skipped there, while a failing service call still throws.
            ReferenceDescriptionCollection children = BrowseReferences(nodesToBrowse, false);
            for (int ii = 0; children != null && ii < children.Count; ii++)
            {
                OpcuaNode childeOpcuaNode = new OpcuaNode();
                 childeOpcuaNode.OpcuaNodes = new List<OpcuaNode>();
                childeOpcuaNode.NodeClass = children[ii].NodeClass;
                childeOpcuaNode.BrowseName = children[ii].BrowseName;
                childeOpcuaNode.DisplayName = children[ii].DisplayName;
                childeOpcuaNode.NodeId = children[ii].NodeId;

                childeOpcuaNode.BrowseNameEx = children[ii].BrowseName.ToString();
                childeOpcuaNode.DisplayNameEx = children[ii].DisplayName.ToString();
                childeOpcuaNode.NodeIdEx = children[ii].NodeId.ToString();

                childeOpcuaNode.Reference = children[ii];
                opcuaNode.OpcuaNodes.Add(childeOpcuaNode);
                // Variables are treated as leaves and only have their attributes read; every other
                // node class is expanded recursively, depth first, in the order the server
                // returned the children.
                if (childeOpcuaNode.NodeClass == NodeClass.Variable)
                {
                    ReadAttributes((NodeId)childeOpcuaNode.NodeId);            
                }
                else
                    ExpandNode(children[ii], childeOpcuaNode);
            }
        }

        /// <summary>
        /// Browses the references.
        /// </summary>
        private ReferenceDescriptionCollection BrowseReferences(BrowseDescriptionCollection nodesToBrowse, bool throwOnError)
        {
            ReferenceDescriptionCollection allChildren = new ReferenceDescriptionCollection();
            BrowseDescriptionCollection unprocessedOperations = new BrowseDescriptionCollection();
            // Each round browses the pending operations, follows their continuation points to the
            // end, and then retries only the operations the server refused with
            // BadNoContinuationPoints; the loop ends after a round that defers nothing.
            while (nodesToBrowse.Count > 0)
            {
                BrowseResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                m_session.Browse(null,null, 0,
                    nodesToBrowse,
                    out results,
                    out diagnosticInfos);

                // These checks make sure the server returned one result and diagnostic entry per
                // request, which the index-based loop below relies on.
                ClientBase.ValidateResponse(results, nodesToBrowse);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToBrowse);

                ByteStringCollection continuationPoints = new ByteStringCollection();

                for (int ii = 0; ii < nodesToBrowse.Count; ii++)
                {
                    // check for error.
                    if (StatusCode.IsBad(results[ii].StatusCode))
                    {
                        // this error indicates that the server does not have enough simultaneously active 
                        // continuation points. This request will need to be resent after the other operations
                        // have been completed and their continuation points released.
                        if (results[ii].StatusCode == StatusCodes.BadNoContinuationPoints)
                        {
                            // Deferred to the next outer round, when continuation points held by
                            // this round have been released; every other bad status drops that
                            // operation's children silently.
                            unprocessedOperations.Add(nodesToBrowse[ii]);
                        }

                        continue;
                    }

                    // check if all references have been fetched.
                    if (results[ii].References.Count == 0)
                    {
                        // An empty result means the node has no children of the requested types,
                        // so there is nothing to store and no continuation point to follow.
                        continue;
                    }

                    // save results.
                    allChildren.AddRange(results[ii].References);

                    // check for continuation point.
                    if (results[ii].ContinuationPoint != null)
                    {
                        // A continuation point means the server had more references than it
                        // returned; they are fetched by BrowseNext below.
                        continuationPoints.Add(results[ii].ContinuationPoint);
                    }
                }

                // process continuation points.
                ByteStringCollection revisedContinuationPoints = new ByteStringCollection();

                // Repeats until no result hands back a new continuation point; each pass collects
                // the next page for every open point.
                while (continuationPoints.Count > 0)
                {
                    // Passing false for releaseContinuationPoints asks the server for the next
                    // page instead of discarding the rest.
                    m_session.BrowseNext(null,false,continuationPoints,
                        out results,
                        out diagnosticInfos);

                    ClientBase.ValidateResponse(results, continuationPoints);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, continuationPoints);

                    for (int ii = 0; ii < continuationPoints.Count; ii++)
                    {
                        // check for error.
                        if (StatusCode.IsBad(results[ii].StatusCode))
                        {
                            continue;
                        }

                        // check if all references have been fetched.
                        if (results[ii].References.Count == 0)
                        {
                            continue;
                        }

                        // save results.
                        allChildren.AddRange(results[ii].References);

                        // check for continuation point.
                        if (results[ii].ContinuationPoint != null)
                        {
                            revisedContinuationPoints.Add(results[ii].ContinuationPoint);
                        }
                    }

                    // check if browsing must continue;
                    continuationPoints = revisedContinuationPoints;
                    // A fresh collection is needed because continuationPoints now refers to the
                    // old revised one.
                    revisedContinuationPoints = new ByteStringCollection();
                }

                // check if unprocessed results exist.
                nodesToBrowse = unprocessedOperations;
                // A new collection for the next round, so operations deferred again are not mixed
                // with those just retried.
                unprocessedOperations = new BrowseDescriptionCollection();
            }

            return allChildren;
        }
        #endregion

        #region Attributes

        private void ReadAttributes(NodeId nodeId)
        {
            // A null NodeId is skipped without contacting the server.
            if (NodeId.IsNull(nodeId))
            {
                return;
            }


            ReadValueIdCollection nodesToRead = new ReadValueIdCollection();
            // Requests every attribute identifier defined by the stack for the node, so one Read
            // call covers all attributes whatever the node class.
            foreach (uint attributeId in Attributes.GetIdentifiers())
            {
                ReadValueId nodeToRead = new ReadValueId();
                nodeToRead.NodeId = nodeId;
                nodeToRead.AttributeId = attributeId;
                nodesToRead.Add(nodeToRead);
               
            }

            // read all values.
            DataValueCollection values = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // maxAge 0 asks for current values, and TimestampsToReturn.Neither leaves timestamps
            // out of the response.
            m_session.Read(null,0,
                TimestampsToReturn.Neither,
                nodesToRead,
                out values,
                out diagnosticInfos);

            ClientBase.ValidateResponse(values, nodesToRead);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToRead);

            for (int ii = 0; ii < values.Count; ii++)
            {
                // Attributes that do not exist for this node class come back as
                // BadAttributeIdInvalid and are skipped.
                if (StatusCode.IsBad(values[ii].StatusCode))
                {
                    if (values[ii].StatusCode == StatusCodes.BadAttributeIdInvalid)
                    {
                        continue;
                    }
                }

                uint attrId = nodesToRead[ii].AttributeId;
            }
        }

        #endregion



        #region  links
        /// <summary>
        /// opcua 连接
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="useSecurity"></param>
        /// <param name="sessionTimeout"></param>
        /// <returns></returns>
        public async Task<Session> ConnectAsync(string serverUrl = null, bool useSecurity = false, uint sessionTimeout = 0)
        {
            // Runs Connect on a thread-pool thread; Task.Run unwraps the inner Task, so the
            // awaited result is the Session itself and exceptions from Connect reach the caller.
            return await Task.Run(() => { return Connect(serverUrl, useSecurity, sessionTimeout); });
        }

        private async Task<Session> Connect(string serverUrl, bool useSecurity, uint sessionTimeout = 0)
        {
            // Closes any previous session and reconnect handler first, so only one session is
            // hooked to Session_KeepAlive at a time.
            InternalDisconnect();

            // Endpoint discovery uses the URL of the configured server.
            Uri uri = new System.Uri(this.server.url);
            DiscoveryClient client1 = DiscoveryClient.Create(uri);
            EndpointDescriptionCollection endpoints = client1.GetEndpoints(null);


            EndpointDescription endpointDescription;
            // With security requested, the secured endpoint with the highest SecurityLevel wins;
            // for example levels 1 and 3 select the one with 3.
            if (useSecurity)
            {
                endpointDescription = endpoints
                    .Where(s => s.SecurityMode != MessageSecurityMode.None)
                    .OrderByDescending(s => s.SecurityLevel)
                    .FirstOrDefault();
            }
            else
            {
                endpointDescription = null;
            }

            // Falls back to the first endpoint without security when none was requested or no
            // secured endpoint exists; if there is none of that kind either, endpointDescription
            // stays null.
            if (endpointDescription == null)
            {
                endpointDescription = endpoints.Where(s => s.SecurityMode == MessageSecurityMode.None).FirstOrDefault();
            }

            // The endpoint settings come from the application configuration held in opcuaConfig.
            EndpointConfiguration endpointConfiguration = EndpointConfiguration.Create(opcuaConfig.config);
            ConfiguredEndpoint endpoint = new ConfiguredEndpoint(null, endpointDescription, endpointConfiguration);

            // Timeout choice: a non-zero argument wins, then m_sessionTimeout, then
            // DefaultSessionTimeout; for example Create passes 0, so a session built without a
            // timeout gets 30000 ms and one built with 60000 gets 60000.
            Session session = await Session.Create(opcuaConfig.config, endpoint,
                false,
                !DisableDomainCheck, 
                string.IsNullOrEmpty(SessionName) ? this.opcuaConfig.config.ApplicationName : SessionName,
                sessionTimeout == 0 ? (m_sessionTimeout == 0 ? DefaultSessionTimeout : m_sessionTimeout) : sessionTimeout,
                UserIdentity, PreferredLocales);

            this.m_session = session;
            // Hooking KeepAlive is what drives reconnects; InternalDisconnect removes this handler
            // again before closing the session.
            m_session.KeepAlive += new KeepAliveEventHandler(Session_KeepAlive);

            // raise an event.
            DoUpdateStatus(false, DateTime.Now, "Connected");

            return m_session;


        }


        public async void ConnectSync(string serverUrl, bool useSecurity, uint sessionTimeout = 0)
        {
            // Like Connect, but the endpoint is chosen by CoreClientUtils.SelectEndpoint from the
            // given serverUrl within DiscoverTimeout, and ConnectComplete is raised here instead
            // of by the caller.
            InternalDisconnect();

            // select the best endpoint.
            EndpointDescription endpointDescription = CoreClientUtils.SelectEndpoint(serverUrl, useSecurity, DiscoverTimeout);
            
            // From here on the session is created the same way as in Connect, with the same
            // timeout fallback and session-name rule.
            EndpointConfiguration endpointConfiguration = EndpointConfiguration.Create(opcuaConfig.config);
            ConfiguredEndpoint endpoint = new ConfiguredEndpoint(null, endpointDescription, endpointConfiguration);

            Session session = await Session.Create(opcuaConfig.config, endpoint, false, !DisableDomainCheck,
             string.IsNullOrEmpty(this.SessionName) ? opcuaConfig.config.ApplicationName : this.SessionName,
             sessionTimeout == 0 ? (m_sessionTimeout == 0 ? DefaultSessionTimeout : m_sessionTimeout) : sessionTimeout, UserIdentity, PreferredLocales);

            m_session = session;
            // when server's keep alive event happens.
            m_session.KeepAlive += new KeepAliveEventHandler(Session_KeepAlive);
            // raise an event.

            DoConnectComplete(true);
            // The status text is logged with error false; DoUpdateStatus writes the session name
            // in front of it.
            DoUpdateStatus(false, DateTime.Now, "Connected");

        }

        #endregion

        #region Actions

        private void CertificateValidator_CertificateValidation(CertificateValidator sender, CertificateValidationEventArgs e)
        {
        }

        private void InternalDisconnect()
        {
            try
            {
                // The reconnect handler is disposed before the session is closed, so a reconnect
                // in progress cannot complete into this object afterwards.
                if (m_reconnectHandler != null)
                {
                    m_reconnectHandler.Dispose();
                    m_reconnectHandler = null;
                }
                if (m_session != null)
                {
                    // Unhooking before Close keeps the closing session from raising keep-alive
                    // callbacks that could start a reconnect.
                    m_session.KeepAlive -= Session_KeepAlive;
                    // 100 is the close timeout in milliseconds; failures here are logged, and the
                    // fields may then stay set.
                    m_session.Close(100);
                    m_session = null;
                }
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        #endregion

        #region EventHandlers
        /// <summary>
        /// Complete最のしょり
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Server_ReconnectComplete(object sender, EventArgs e)
        {
            // ignore callbacks from discarded objects.
            try
            {
                // Only the handler currently stored in m_reconnectHandler may update the session;
                // callbacks from a handler that was already disposed are ignored.
                if (!Object.ReferenceEquals(sender, m_reconnectHandler))
                {
                    return;
                }

                // Adopts the handler's session, which becomes the one that Session_KeepAlive
                // compares incoming callbacks against.
                m_session = m_reconnectHandler.Session;

                // Clearing the handler lets the next bad keep-alive start a new reconnect.
                m_reconnectHandler.Dispose();
                m_reconnectHandler = null;

                DoReconnectComplete(this, e);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        /// <summary>
        /// 连接完成DoConnectComplete
        /// </summary>
        /// <param name="state"></param>
        private void DoConnectComplete(bool state)
        {
            // Subscribers get the outcome on the thread that finished connecting.
            ConnectComplete?.Invoke(state);
        }

        private void DoReconnectComplete(object sender, EventArgs e)
        {
            // Writes a "Reconnected" entry with error false to the handshake log.
            DoUpdateStatus(false, DateTime.Now, "Reconnected");
        }
        /// <summary>
        /// 保持活跃DoKeepAliveComplete
        /// </summary>
        /// <param name="e"></param>
        private void DoKeepAliveComplete(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 重连接DoReconnectStarting
        /// </summary>
        /// <param name="e"></param>
        private void DoReconnectStarting(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 状态DoUpdateStatus
        /// </summary>
        /// <param name="time"></param>
        private void DoUpdateStatus(bool error, DateTime time, string status, params object[] args)
        {
            try
            {
                ArrayList arrayList = new ArrayList();
                // Formats status with args, then prefixes the session name; for example status
                // "Communication Error ({0})" gives "Name:Communication Error
                // (...)====Error:True".
                arrayList.Add(SessionName + ":" + string.Format(status, args) + "====Error:" + error.ToString());

                // Writes to the handshake log; a failure to write is itself logged as an error and
                // never reaches the caller.
                Log.Log.GetIns().WriteReadmeLog(arrayList, Log.Log.LogType.Handshake, nameof(DoUpdateStatus));
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        public async void Create()
        {
            try
            {
                // Requests a secured endpoint, which Connect replaces with an unsecured one when
                // the server offers none.
                await ConnectAsync(server.url, true);
                DoConnectComplete(true);
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
                // Because this method is async void, callers learn of failure only through
                // ConnectComplete(false) and the error log.
                DoConnectComplete(false);
            }
        }
       

        #endregion

         

        #region Event callbacks
        /// <summary>
        /// session 保持链接
        /// </summary>
        /// <param name="session"></param>
        /// <param name="e"></param>
        private void Session_KeepAlive(Session session, KeepAliveEventArgs e)
        {
            // ignore callbacks from discarded objects.
            try
            {
                // Keep-alives from a session that has already been replaced are ignored.
                if (!Object.ReferenceEquals(session, m_session))
                {
                    return;
                }

                // start reconnect sequence on communication error.
                if (ServiceResult.IsBad(e.Status))
                {
                    // A ReconnectPeriod of zero or less turns off automatic reconnects, and the
                    // error is only logged.
                    if (ReconnectPeriod > 0)
                    {
                        DoUpdateStatus(true, e.CurrentTime, "Reconnecting in {0}s, Communication Error ({1})", ReconnectPeriod, e.Status);

                        // Repeated bad keep-alives during a reconnect only add log entries; the
                        // null check prevents a second handler.
                        if (m_reconnectHandler == null)
                        {
                            DoReconnectStarting(this, e);
                            m_reconnectHandler = new SessionReconnectHandler();

                            // Converts the period from seconds to milliseconds, for example 10 to
                            // 10000, and routes completion to Server_ReconnectComplete.
                            m_reconnectHandler.BeginReconnect(m_session, ReconnectPeriod * 1000, Server_ReconnectComplete);
                        }

                    }
                    else
                    {
                        // Only logs the error; the session stays in m_session and no reconnect is
                        // attempted.
                        DoUpdateStatus(true, e.CurrentTime, "Communication Error ({0})", e.Status);
                    }
                    return;
                }


                // Bad statuses have already returned above, so subscribers always receive true
                // here.
                SessionKeepAlive?.Invoke(!ServiceResult.IsBad(e.Status));

                DoKeepAliveComplete(this, e);

            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }


       

        #endregion

        #region OpcGroup
        /// <summary>
        /// 监听项目
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="GroupName"></param>
        /// <returns></returns>
        public IOpcuaGroup CreateGroup(List<Device.Item> Items, string GroupName)
        {
            // The group receives this OpcuaSession, so the group depends on the session this
            // object currently holds.
            IOpcuaGroup iOpcuaGroup = new OpcuaGroup(this, Items, GroupName);
            return iOpcuaGroup;
        }


        /// <summary>
        /// 监听项目
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public IOpcuaGroup CreateGroup(Device.Group group)
        {
            // Takes the items and the group name from the Device.Group and otherwise matches the
            // overload above.
            IOpcuaGroup iOpcuaGroup = new OpcuaGroup(this, group.Items, group.Name);
            return iOpcuaGroup;
        }


        private void SubscriptionApplyChanges()
        {
            // Applies pending changes on every subscription of the current session and logs how
            // many there were.
            if (m_session != null && m_session.Subscriptions != null)
            {
                ArrayList arrayList = new ArrayList();
                arrayList.Add("ApplyChanges Subscriptions:" + m_session.Subscriptions.Count());

                foreach (Subscription subscription1 in m_session.Subscriptions)
                {
                    subscription1.ApplyChanges();
                }
                Log.Log.GetIns().WriteReadmeLog(arrayList, Log.Log.LogType.Handshake, "Subscriptions");
            }
        }



        public void Dispose()
        {
            try
            {
                // Each subscription is removed from the session before the session is closed.
                if (m_session != null && m_session.Subscriptions != null)
                {
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add("Subscriptions:" + m_session.Subscriptions.Count());
                    // Always removes the first remaining subscription, so the loop ends when the
                    // collection is empty; the logged count is the number found before removal.
                    while (m_session.Subscriptions.Count() > 0)
                    {
                        m_session.RemoveSubscription(m_session.Subscriptions.FirstOrDefault());
                    }
                    Log.Log.GetIns().WriteReadmeLog(arrayList, Log.Log.LogType.Handshake, "Subscriptions");
                }
                // Closes the session and any reconnect handler; errors are logged and Dispose
                // never throws.
                InternalDisconnect();
            }
            catch (Exception ex)
            {
                Log.Log.GetIns().WriteErrorLog(ex, Log.Log.LogType.Error);
            }
        }

        #endregion
    }

}
