namespace Farm.NetRequest
{
    /// <summary>
    /// What a login sends: a new user sends the device details (imei, channel, clientversion, ip),
    /// a known one its saved username and userid with the channel.
    /// </summary>
    public class Player
    {
        public string imei;
        public string channel;
        public string clientversion;
        public string ip;
        public string username;
        public int userid;
    }
}
