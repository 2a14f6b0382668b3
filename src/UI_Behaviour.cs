/// <summary>
/// Contract for UI elements that can be shown and hidden on demand.
/// </summary>
public interface UI_Behaviour
{
    void Show();
    void Hide();
}
