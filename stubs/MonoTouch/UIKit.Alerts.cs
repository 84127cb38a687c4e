// Stand-in for MonoTouch.UIKit (iOS UIKit), part 4: alert views and action sheets, shown on the app's list of alerts (the last one is on top).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public class UIButtonEventArgs : EventArgs
	{
		public UIButtonEventArgs(int buttonIndex) { ButtonIndex = buttonIndex; }
		public int ButtonIndex { get; private set; }
	}

	/// <summary>What the simulator sees of an alert view or action sheet on UIApplication's alert list.</summary>
	internal interface IAlert
	{
		string Title { get; }
		string Message { get; }
		string[] ButtonTitles { get; }
		int CancelButtonIndex { get; }
		/// <summary>Text fields (alert views with a text input style), else empty.</summary>
		UITextField[] TextFields { get; }
		/// <summary>The user clicks button <paramref name="index"/> (after typing <paramref name="text"/> into the first text field, if any): Clicked, then Dismissed.</summary>
		void SimulateClick(int index, string text);
	}

	/// <summary>Buttons, shown state and events shared by alert views and action sheets.</summary>
	public abstract class UIAlertBase : UIView, IAlert
	{
		protected readonly List<string> Buttons = new List<string>();

		internal UIAlertBase() { }

		public string Title { get; set; }
		public int CancelButtonIndex { get; set; } = -1;
		public bool Visible { get; private set; }

		public int AddButton(string title)
		{
			Buttons.Add(title);
			return Buttons.Count - 1;
		}

		public event EventHandler<UIButtonEventArgs> Clicked;
		public event EventHandler<UIButtonEventArgs> Dismissed;

		/// <summary>Puts it on top of the app's alert list.</summary>
		protected void ShowAlert()
		{
			if (Visible)
				return;
			Visible = true;
			lock (UIApplication.SharedApplication.Alerts)
				UIApplication.SharedApplication.Alerts.Add(this);
		}

		public void DismissWithClickedButtonIndex(int buttonIndex, bool animated)
		{
			if (!Visible)
				return;
			Visible = false;
			lock (UIApplication.SharedApplication.Alerts)
				UIApplication.SharedApplication.Alerts.Remove(this);
			var handler = Dismissed;
			if (handler != null) handler(this, new UIButtonEventArgs(buttonIndex));
		}

		string IAlert.Message { get { return AlertMessage; } }
		string[] IAlert.ButtonTitles { get { return Buttons.ToArray(); } }
		UITextField[] IAlert.TextFields { get { return AlertTextFields; } }
		internal virtual string AlertMessage { get { return null; } }
		internal virtual UITextField[] AlertTextFields { get { return new UITextField[0]; } }

		void IAlert.SimulateClick(int index, string text)
		{
			var fields = AlertTextFields;
			if (text != null && fields.Length > 0)
				fields[0].Text = text;
			var handler = Clicked;
			if (handler != null) handler(this, new UIButtonEventArgs(index));
			DismissWithClickedButtonIndex(index, true);
		}
	}

	public class UIAlertViewDelegate : NSObject { }
	public class UIActionSheetDelegate : NSObject { }

	public class UIAlertView : UIAlertBase
	{
		UITextField[] _fields;

		public UIAlertView() { }

		public UIAlertView(string title, string message, UIAlertViewDelegate del, string cancelButtonTitle, params string[] otherButtons)
		{
			Title = title;
			Message = message;
			if (cancelButtonTitle != null)
				CancelButtonIndex = AddButton(cancelButtonTitle);
			foreach (var button in otherButtons ?? new string[0])
				if (button != null)
					AddButton(button);
		}

		public string Message { get; set; }
		public UIAlertViewStyle AlertViewStyle { get; set; }

		public UITextField GetTextField(int textFieldIndex)
		{
			var fields = AlertTextFields;
			return textFieldIndex >= 0 && textFieldIndex < fields.Length ? fields[textFieldIndex] : null;
		}

		internal override string AlertMessage { get { return Message; } }

		internal override UITextField[] AlertTextFields
		{
			get
			{
				var count = AlertViewStyle == UIAlertViewStyle.Default ? 0 : AlertViewStyle == UIAlertViewStyle.LoginAndPasswordInput ? 2 : 1;
				if (_fields == null || _fields.Length != count)
					_fields = Enumerable.Range(0, count).Select(_ => new UITextField()).ToArray();
				return _fields;
			}
		}

		public void Show() { ShowAlert(); }
	}

	/// <summary>An action sheet: destructive button first, then the others, Cancel last (as on an iPhone).</summary>
	public class UIActionSheet : UIAlertBase
	{
		public UIActionSheet(string title) { Title = title; }

		public UIActionSheet(string title, UIActionSheetDelegate del, string cancelTitle, string destroyTitle, params string[] otherTitles)
		{
			Title = title;
			if (destroyTitle != null)
				DestructiveButtonIndex = AddButton(destroyTitle);
			foreach (var button in otherTitles ?? new string[0])
				if (button != null)
					AddButton(button);
			if (cancelTitle != null)
				CancelButtonIndex = AddButton(cancelTitle);
		}

		public int DestructiveButtonIndex { get; set; } = -1;

		public void ShowInView(UIView view) { ShowAlert(); }
		public void ShowFrom(RectangleF rect, UIView inView, bool animated) { ShowAlert(); }
	}
}
