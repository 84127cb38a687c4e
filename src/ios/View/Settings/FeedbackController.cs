using System;
using System.Xml.Serialization;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using WelriZo.Core;
using WelriZo.Core.ViewModels;
using MonoTouch;

namespace WelriZo.iOS
{
	public partial class FeedbackController : UIViewController
	{
        public FeedbackController(IntPtr handle) : base(handle)
		{
		}
	}
}
