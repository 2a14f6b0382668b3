namespace Code.UI.Wheels
{
    /// <summary>
    /// A currency that the toolbar counts up or down.
    /// </summary>
    public interface ICurrencyManipulator
    {
        int Currency { get; set; }
    }
}
