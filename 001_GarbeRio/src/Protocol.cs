/*
 * Two values naming a transport scheme: plain HTTP or TLS-secured HTTPS.
 */
namespace GenericServer
{
	public enum Protocol
	{
		Http,
		Https
	}
}
