namespace Code.Managers
{
    /// <summary>
    /// Where the free dollars countdown stands: running, with time left to wait, or not running.
    /// </summary>
    public enum Dollars_Timer_State
    {
        Inactive = 0,
        Started = 1,
        Left = 2,
    }
}
