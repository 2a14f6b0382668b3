namespace Code.solnonia.Code.Network
{
    /// <summary>
    /// Marks the script that keeps the player's logged-in state and takes the server's "logout"
    /// push (Logging_User_Manager). No caller reaches it through this interface, so it declares
    /// no members.
    /// </summary>
    public interface ILoggingLogout
    {
    }
}
