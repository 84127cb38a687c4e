// Stand-in for the ModernHttpClient component (native iOS networking): hands on to .NET's HttpClientHandler.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
	public class AFNetworkHandler : HttpClientHandler
	{
		static int _inFlight;

		// The device trusts the backend stand-in's certificate (the file named by WELRIZO_SERVER_CERT) as iOS trusts
		// the real server's; its host name is checked as any other.
		public AFNetworkHandler()
		{
			ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => {
				var trusted = Environment.GetEnvironmentVariable("WELRIZO_SERVER_CERT");
				return errors == SslPolicyErrors.None || errors == SslPolicyErrors.RemoteCertificateChainErrors
					&& File.Exists(trusted ?? "") && certificate.RawData.SequenceEqual(File.ReadAllBytes(trusted));
			};
		}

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
