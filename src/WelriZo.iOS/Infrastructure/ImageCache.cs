/*
 * Loads images for URLs, categories, products and user activities. Remote images go through
 * MonoTouch.Dialog's ImageLoader, with pending callbacks kept per URL until the loader reports the
 * download via IImageUpdated.UpdatedImage. Bundled category images are read from files and kept in
 * per-id dictionaries.
 */
using System;
using System.IO;
using System.Collections.Generic;

using MonoTouch.Dialog.Utilities;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.Data;

namespace WelriZo.iOS
{
	public class ImageCache : IImageUpdated
	{
		private readonly IWebService _service = ServiceContainer.Resolve<IWebService>();

		/// <summary>
		/// Maps a full URL to the callbacks still waiting for that image. All access is under a
		/// lock on this dictionary.
		/// </summary>
		private Dictionary<string, Action<UIImage>> lookup = new Dictionary<string, Action<UIImage>>();

		private Dictionary<int, UIImage> _category = new Dictionary<int, UIImage>();
		private Dictionary<int, UIImage> _categoryCovers = new Dictionary<int, UIImage>();

		public ImageCache()
		{
		}

		/// <summary>
		/// Returns null for a null or empty URL. Relative URLs are prefixed with the web service
		/// domain. If the loader returns an image at once, the waiting callbacks are dropped and
		/// the caller uses the return value. Otherwise they run later from UpdatedImage.
		/// </summary>
		public UIImage LoadImage(string url, Action<UIImage> callback)
		{
			if (String.IsNullOrEmpty(url))
				return null;

			if (!url.StartsWith("http://")
			    && !url.StartsWith("https://"))
				url = _service.Domain + url;

			lock (lookup) {
				Action<UIImage> waiting;
				// Several callers asking for the same URL are combined into one multicast
				// delegate, so each of them is called when the image arrives.
				lookup[url] = lookup.TryGetValue(url, out waiting) ? waiting + callback : callback;
				var image = ImageLoader.DefaultRequestImage(new Uri(url), this);
				if (image != null)
					lookup.Remove(url);
				return image;
			}
		}

		public UIImage LoadImage(Category category)
		{
			System.Console.WriteLine("Photo" + category.Photo);
			return LoadCategoryImage(category.Id);
		}

		public UIImage LoadImage(Product product, Action<UIImage> callback)
		{
			if (!String.IsNullOrEmpty(product.PhotoUrl))
				return LoadImage(product.PhotoUrl, callback);

			return LoadCategoryImage(product.CategoryId);
		}

		public UIImage LoadImage(UserActivity activity, Action<UIImage> callback)
		{
			if (!String.IsNullOrEmpty(activity.PhotoUrl))
				return LoadImage(activity.PhotoUrl, callback);

			// Only a positive category id gets a fallback image. Null and zero give null.
			if (activity.CategoryId != null && activity.CategoryId > 0)
				return LoadCategoryImage(activity.CategoryId.Value);

			return null;
		}

		public UIImage LoadCoverImage(Product product, Action<UIImage> callback)
		{
			if (!String.IsNullOrEmpty(product.PhotoUrl))
				return LoadImage(product.PhotoUrl, callback);

			return LoadCategoryCoverImage(product.CategoryId);
		}

		private UIImage LoadCategoryCoverImage(int categoryId)
		{
			if (categoryId == 0)
				return null;

			UIImage image;
			if (_categoryCovers.TryGetValue(categoryId, out image))
				return image;

			// The id is formatted to two digits, so id 7 loads "CategoryCovers/07.jpg". The result
			// is cached even when the file load returns null.
			return _categoryCovers[categoryId] = UIImage.FromFile(Path.Combine("CategoryCovers", categoryId.ToString("00") + ".jpg"));
		}

		private UIImage LoadCategoryImage(int categoryId)
		{
			UIImage image;
			if (_category.TryGetValue(categoryId, out image))
				return image;

			return _category[categoryId] = UIImage.FromFile(Path.Combine("Categories", categoryId.ToString("00") + ".png"));
		}

		/// <summary>
		/// Called by the loader when a download finishes. Every waiting callback for that URI
		/// receives the image, and then the entry is removed.
		/// </summary>
		void IImageUpdated.UpdatedImage(Uri uri)
		{
			lock (lookup) {
				Action<UIImage> callback;
				if (lookup.TryGetValue(uri.ToString(), out callback)) {
					callback(ImageLoader.DefaultRequestImage(uri, this));
					lookup.Remove(uri.ToString());
				}
			}
		}
	}
}
