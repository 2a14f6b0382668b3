namespace Code.solnonia.Code.Network
{
    /// <summary>
    /// Why the connection to the server was lost, for connection-lost handlers that take one.
    /// </summary>
    public enum Connection_Lost_Reason
    {
    }
}
