namespace Code.solnonia.Code.Login
{
    /// <summary>
    /// The login scene's main screen as its forms see it (Login_View, Register_View): a way back
    /// to the main screen and the loading indicator around a login request.
    /// </summary>
    public interface ILoginMain
    {
        void ReturnToMainScreen();

        void Loading();

        void Unload();
    }
}
