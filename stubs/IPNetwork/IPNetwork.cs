// Stands in for the IPv4/IPv6 helper the client used beside its Lidgren fork (NetGameConfiguration,
// IPNetworkManager and their interfaces), called members only.
using System;
using System.Net;
using System.Net.Sockets;

public enum TargetEnvironment
{
	Production, Test
}

public enum IPProtocol
{
	IPv4, IPv6
}

public interface ILogManager
{
	void Initialize(TargetEnvironment targetEnvironment);
	void LogDebug(string message);
	void LogDebugError(string message);
}

public interface IIPNetworkFactory
{
	IPAddress[] GetHostAddresses(string host);
}

public class IPNetworkFactory : IIPNetworkFactory
{
	public IPAddress[] GetHostAddresses(string host)
	{
		return Dns.GetHostAddresses(host);
	}
}

public class IPNetworkManager
{
	readonly IIPNetworkFactory factory;
	readonly ILogManager log;

	public IPNetworkManager(IIPNetworkFactory factory, ILogManager log)
	{
		this.factory = factory;
		this.log = log;
	}

	// IPv6 only when the host resolves to IPv6 addresses alone (an IPv6-only network); otherwise IPv4.
	public IPProtocol GetNetworkProtocolsFromDNS(string host)
	{
		bool v4 = false, v6 = false;
		try
		{
			foreach (var address in factory.GetHostAddresses(host))
			{
				v4 |= address.AddressFamily == AddressFamily.InterNetwork;
				v6 |= address.AddressFamily == AddressFamily.InterNetworkV6;
			}
		}
		catch (Exception e)
		{
			log.LogDebugError("DNS lookup of " + host + " failed: " + e.Message);
		}
		IPProtocol protocol = v6 && !v4 ? IPProtocol.IPv6 : IPProtocol.IPv4;
		log.LogDebug("DNS " + host + ": IPv4=" + v4 + " IPv6=" + v6 + " -> " + protocol);
		return protocol;
	}
}

// The socket choice handed to the Lidgren fork; the call sites pass Address on as LocalAddress.
public class NetGameConfiguration
{
	public IPAddress Address { get; private set; }
	public AddressFamily AddressFamily { get; private set; }

	public NetGameConfiguration(IPAddress address, AddressFamily addressFamily)
	{
		Address = address;
		AddressFamily = addressFamily;
	}
}
