// Stand-in for the ModernHttpClient component (native iOS networking): hands on to .NET's HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
	public class AFNetworkHandler : HttpClientHandler
	{
	}
}
