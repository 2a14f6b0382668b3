namespace Code.solnonia.Code.Login
{
    /// <summary>
    /// State of an input field's frame and status icon: untouched (grey), being typed in (blue),
    /// or checked with a failure (red, alert icon) or a success (green, tick icon).
    /// </summary>
    public enum Input_Status_Type
    {
        Unselected,
        Selected,
        Failure,
        Success,
    }
}
