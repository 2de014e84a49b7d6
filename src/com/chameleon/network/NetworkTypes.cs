/*
 * Declares connection settings, entity change kinds, and lifecycle states for the client
 * connection, room membership and user login, each as None followed by pending, active and leaving
 * phases.
 */
namespace com.chameleon.network
{
    public enum EntityChangedEventType
    {
        Added,
        Removed,
        Changed
    }

    public interface IConnectInfo
    {
        string Host { get; set; }
        int Port { get; set; }
        string Zone { get; set; }
    }

    public enum NetworkClientState
    {
        None,
        Connecting,
        Connected,
        Disconnecting
    }

    public enum RoomState
    {
        None,
        Joining,
        Joined,
        Leaving
    }

    public enum UserLoginState
    {
        None,
        LoginPending,
        Logined,
        LogoutPending
    }
}
