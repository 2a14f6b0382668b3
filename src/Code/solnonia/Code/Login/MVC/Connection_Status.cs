namespace Code.solnonia.Code.Login.MVC
{
    /// <summary>
    /// Outcome of a login attempt, carried by Connection_Failure: a local check of the fields
    /// (Username_Error, Password_Error), the server's "res" code, or Success.
    /// </summary>
    public enum Connection_Status
    {
        Success,
        Username_Error,
        Password_Error,
        Incorrect,
        Members_Only,
        Banned,
        Banned_Forever,
        Server_Full,
        Already_Logged_In,
        General_Error,
    }
}
