/*
 * Declares the callback signature for closing a pooled connection named by a string key.
 */
namespace TcpServerLib.Pooled
{
    public delegate void CloseConnectionDelegate(string key);
}
