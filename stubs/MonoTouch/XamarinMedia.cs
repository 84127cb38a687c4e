// Stand-in for Xamarin.Media (the device's photo library and camera): a pick returns the photo file the simulator queued, else the user cancels.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MonoTouch.UIKit;

namespace Xamarin.Media
{
	public class StoreCameraMediaOptions { }

	public class MediaFile : IDisposable
	{
		internal MediaFile(string path) { Path = path; }
		public string Path { get; private set; }
		public Stream GetStream() { return File.OpenRead(Path); }
		public void Dispose() { }
	}

	/// <summary>The picker's screen (for appearance settings).</summary>
	public class MediaPickerController : UIViewController { }

	/// <summary>No camera (as in the iOS Simulator); the library gives NextPhoto once, else the user cancels (a canceled task).</summary>
	public class MediaPicker
	{
		static string _nextPhoto;

		/// <summary>The full path of the photo the next pick returns (the simulator's "photo FILE"), or null.</summary>
		internal static string NextPhoto { get { return _nextPhoto; } set { _nextPhoto = value; } }

		public bool IsCameraAvailable { get { return false; } }

		public Task<MediaFile> PickPhotoAsync() { return Next(); }
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) { return Next(); }

		static Task<MediaFile> Next()
		{
			var path = Interlocked.Exchange(ref _nextPhoto, null);
			return path == null ? Task.FromCanceled<MediaFile>(new CancellationToken(true)) : Task.FromResult(new MediaFile(path));
		}
	}
}
