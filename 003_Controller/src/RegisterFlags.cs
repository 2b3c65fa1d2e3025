namespace Controller
{
    // The flag characters at the head of a register's string in Redis (see RedisDatabaseEx): the
    // read request at offset 0, the connection at 1, the write request at 2. A register the test
    // bench rewrites has no request pending and is connected.

    public enum TransferMode
    {
        In = 0
    }

    public enum ConnectState
    {
        ON = 1
    }

    public enum NotifyPlcRead
    {
        NO = 0
    }
}
