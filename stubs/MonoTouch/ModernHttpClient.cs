// Stand-in for the ModernHttpClient component (native iOS networking): hands on to .NET's HttpClientHandler.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
	public class AFNetworkHandler : HttpClientHandler
	{
		static int _inFlight;

		/// <summary>Requests sent and not yet answered (the simulator lets them settle).</summary>
		internal static int InFlight { get { return Volatile.Read(ref _inFlight); } }

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			Interlocked.Increment(ref _inFlight);
			try
			{
				var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
				if (response.Content != null) // the body too, so that "in flight" lasts until the answer is all here
					await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
				return response;
			}
			finally
			{
				Interlocked.Decrement(ref _inFlight);
			}
		}
	}
}
