/*
 * Declares a connectivity service: a read-only IsConnected flag and a CheckNetworkConnection
 * method.
 */
namespace ESAnywhere.Controls
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
        void CheckNetworkConnection();
    }
}
