// Stand-in for MonoTouch.Dialog.Utilities (MonoTouch.Dialog's image loader): downloads images through ModernHttpClient and tells who asked.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using ModernHttpClient;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.Dialog.Utilities
{
	public interface IImageUpdated
	{
		void UpdatedImage(Uri uri);
	}

	/// <summary>
	/// DefaultRequestImage answers the cached image, else null and starts the download; when it has the image it
	/// calls UpdatedImage(uri) of everyone who asked, on the context they asked from. A failed download tells nobody.
	/// </summary>
	public class ImageLoader
	{
		static readonly HttpClient Client = new HttpClient(new AFNetworkHandler());
		static readonly Dictionary<string, UIImage> Cache = new Dictionary<string, UIImage>();
		static readonly Dictionary<string, List<KeyValuePair<IImageUpdated, SynchronizationContext>>> Pending =
			new Dictionary<string, List<KeyValuePair<IImageUpdated, SynchronizationContext>>>();

		public static UIImage DefaultRequestImage(Uri uri, IImageUpdated notify)
		{
			var key = uri.AbsoluteUri;
			var asker = new KeyValuePair<IImageUpdated, SynchronizationContext>(notify, SynchronizationContext.Current ?? UIApplication.MainContext);
			lock (Cache)
			{
				UIImage image;
				if (Cache.TryGetValue(key, out image))
					return image;
				List<KeyValuePair<IImageUpdated, SynchronizationContext>> waiting;
				if (Pending.TryGetValue(key, out waiting))
				{
					if (notify != null) waiting.Add(asker);
					return null;
				}
				Pending[key] = new List<KeyValuePair<IImageUpdated, SynchronizationContext>>();
				if (notify != null) Pending[key].Add(asker);
			}
			Download(uri);
			return null;
		}

		static async void Download(Uri uri)
		{
			var key = uri.AbsoluteUri;
			UIImage image = null;
			try
			{
				var bytes = await Client.GetByteArrayAsync(uri).ConfigureAwait(false);
				image = UIImage.LoadFromData(NSData.FromArray(bytes));
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("ImageLoader: " + uri + ": " + ex.Message);
			}
			List<KeyValuePair<IImageUpdated, SynchronizationContext>> waiting;
			lock (Cache)
			{
				waiting = Pending[key];
				Pending.Remove(key);
				if (image != null)
					Cache[key] = image;
			}
			if (image == null)
				return;
			foreach (var asker in waiting)
			{
				var notify = asker.Key;
				if (asker.Value != null)
					asker.Value.Post(_ => notify.UpdatedImage(uri), null);
				else
					notify.UpdatedImage(uri);
			}
		}
	}
}
