namespace Code.UI.Chats
{
    /// <summary>
    /// How a chat message was entered.
    /// </summary>
    public enum Chat_Type
    {
        Keyboard = 0,
        Microphone = 1,
    }
}
