namespace Code.Managers.Login
{
    /// <summary>
    /// What the login scene opens straight away once it loads: nothing, the login form or the
    /// registration form.
    /// </summary>
    public enum Fast_Login
    {
        None = 0,
        Login = 1,
        Register = 2,
    }
}
