namespace Assets.Code.Player
{
    /// <summary>
    /// Slots on the avatar that items are worn in.
    /// </summary>
    public enum PlaceHolder
    {
        Hat_Back,
        Hat_Front
    }
}
