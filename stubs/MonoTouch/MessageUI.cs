// Stand-in for MonoTouch.MessageUI (iOS mail composer): keeps what it would send; the simulator sends or cancels it.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace MonoTouch.MessageUI
{
	public enum MFMailComposeResult { Cancelled, Saved, Sent, Failed }

	public class MFComposeResultEventArgs : EventArgs
	{
		public MFComposeResultEventArgs(MFMailComposeViewController controller, MFMailComposeResult result, NSError error)
		{
			Controller = controller;
			Result = result;
			Error = error;
		}
		public MFMailComposeViewController Controller { get; private set; }
		public MFMailComposeResult Result { get; private set; }
		public NSError Error { get; private set; }
	}

	public class MFMailComposeViewController : UINavigationController, IComposer
	{
		/// <summary>Mail is set up on this device.</summary>
		public static bool CanSendMail { get { return true; } }

		internal string[] ToRecipients { get; private set; } = new string[0];
		internal string Subject { get; private set; }
		internal string Body { get; private set; }
		internal readonly List<Tuple<string, string, byte[]>> Attachments = new List<Tuple<string, string, byte[]>>();

		public void SetToRecipients(string[] recipients) { ToRecipients = recipients ?? new string[0]; }
		public void SetSubject(string subject) { Subject = subject; }
		/// <summary>
		/// isHtml is ignored here; the iOS composer shows the body as HTML when it is true.
		/// </summary>
		public void SetMessageBody(string body, bool isHtml) { Body = body; }
		public void AddAttachmentData(NSData attachment, string mimeType, string fileName)
		{
			Attachments.Add(Tuple.Create(fileName, mimeType, attachment == null ? new byte[0] : attachment.ToArray()));
		}

		public event EventHandler<MFComposeResultEventArgs> Finished;

		string[] IComposer.Lines
		{
			get
			{
				return new[] { "Mail to: " + string.Join(", ", ToRecipients), "Subject: " + Subject, "Body: " + Body }
					.Concat(Attachments.Select(a => "Attachment: " + a.Item1 + " (" + a.Item2 + ", " + a.Item3.Length + " bytes)")).ToArray();
			}
		}

		/// <summary>The user sends or cancels: Finished (the app dismisses the composer, as in iOS).</summary>
		void IComposer.SimulateFinish(bool send)
		{
			var handler = Finished;
			if (handler != null)
				handler(this, new MFComposeResultEventArgs(this, send ? MFMailComposeResult.Sent : MFMailComposeResult.Cancelled, null));
		}
	}
}
