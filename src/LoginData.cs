namespace Farm.NetRequest
{
    /// <summary>
    /// The login answer: the account (username and userid are kept in PlayerPrefs) and whether
    /// the server asks for real-name checking.
    /// </summary>
    public class LoginData
    {
        public Player player;
        public bool ifsmrz;
    }
}
