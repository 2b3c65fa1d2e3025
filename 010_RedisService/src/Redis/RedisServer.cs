/*
 * Opens one StackExchange.Redis ConnectionMultiplexer from a configuration string and subscribes
 * empty handlers to its events. It hands out RedisDatabaseEx wrappers bound to numbered databases
 * over that shared connection. RemoveAllKey works separately, through its own admin connection.
 */
using RedisService.DeviceItem;
using StackExchange.Redis;
using System;

namespace RedisService.Redis
{
    public class RedisServer
    {
        public ConnectionMultiplexer conn { get; set; }

        public RedisServer(string IP)
        {
            Connect(IP);
        }

        /// <summary>
        /// Connects to IP:Port; conns carries further connection options (password, timeouts)
        /// and may be empty.
        /// </summary>
        public RedisServer(string conns, string IP, int Port)
        {
            // Example: conns "connectTimeout=5000", IP "redis-host" and Port 6380 give
            // "redis-host:6380,connectTimeout=5000"; an empty conns gives "redis-host:6380".
            Connect(IP + ":" + Port + (string.IsNullOrEmpty(conns) ? "" : "," + conns));
        }

        /// <summary>
        /// 连接实例
        /// </summary>
        private void Connect(string IP)
        {
            // conn is null on both constructor paths, so connecting and subscribing happen once
            // per instance. Exceptions from Connect are not caught here and escape the
            // constructor.
            if (conn == null)
            {
                if (conn == null || !conn.IsConnected)
                {
                    conn = ConnectionMultiplexer.Connect(IP);
                }
                conn.ConnectionFailed += MuxerConnectionFailed;
                conn.ConnectionRestored += MuxerConnectionRestored;
                conn.ErrorMessage += MuxerErrorMessage;
                conn.ConfigurationChanged += MuxerConfigurationChanged;
                conn.HashSlotMoved += MuxerHashSlotMoved;
                conn.InternalError += MuxerInternalError;
            }
        }

        // 捕获异常
        void MuxerInternalError(object sender, InternalErrorEventArgs e)
        { }
        // 重新分配插槽
        void MuxerHashSlotMoved(object sender, HashSlotMovedEventArgs e)
        { }
        // 配置更改时
        void MuxerConfigurationChanged(object sender, EndPointEventArgs e)
        { }
        // 发生错误时
        void MuxerErrorMessage(object sender, RedisErrorEventArgs e)
        { }
        // 重新建立连接之前的错误
        void MuxerConnectionRestored(object sender, ConnectionFailedEventArgs e)
        { }
        // 建立连接失败 
        void MuxerConnectionFailed(object sender, ConnectionFailedEventArgs e)
        { }

        public RedisDatabaseEx GetDataBase(int Index)
        {
            RedisDatabaseEx RedisDatabase = new RedisDatabaseEx();
            // Each call builds a new wrapper over the shared conn. Index selects the Redis
            // database number.
            RedisDatabase.RedisDatabase = conn.GetDatabase(Index);
            return RedisDatabase;
        }


        public void RemoveAllKey(string IP, int Index)
        {
            // A separate short-lived connection with allowAdmin=true is needed because
            // FlushDatabase is an admin command. The server is looked up on port 6379 of IP,
            // whatever port conn uses.
            using (var c = ConnectionMultiplexer.Connect(string.Format("{0},allowAdmin=true", IP)))
            {
                var s = c.GetServer(IP, 6379);
                s.FlushDatabase(Index);
            }

        }
    }
}
