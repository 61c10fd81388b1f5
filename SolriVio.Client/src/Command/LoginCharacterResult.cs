/*
 * Notifies OnExecute subscribers of the login result first, and only on Success does it then start
 * GameWorld's character login handling.
 */
namespace SolriVio.Client.Command
{
    using SolriVio.Base;

    public class LoginCharacterResult
    {
        public static event System.Action<LoginErrorCode> OnExecute;

        public static void Execute(LoginErrorCode result)
        {
            if (OnExecute != null)
                OnExecute(result);
            if (result == LoginErrorCode.Success)
                GameWorld.Instance.CharacterLoginSuccess();
        }
    }
}
