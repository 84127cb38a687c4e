/*
 * Shared view model state: IsBusy raises IsBusyChanged only when the value really changes, and
 * Validate turns the errors gathered by ValidProperty into IsValid and Error.
 */
using System;
using System.Collections.Generic;

namespace WelriZo.Core.ViewModels
{
	public class ViewModelBase
	{
		readonly List<string> _errors = new List<string> ();
		bool _isBusy;

		public event EventHandler IsBusyChanged;

		public bool IsBusy {
			get { return _isBusy; }
			set {
				if (_isBusy == value)
					return;
				_isBusy = value;
				var handler = IsBusyChanged;
				if (handler != null)
					handler (this, EventArgs.Empty);
			}
		}

		public bool IsValid { get; private set; }

		public string Error { get; private set; }

		protected void ValidProperty (Func<bool> isInvalid, string error)
		{
			if (isInvalid ())
				_errors.Add (error);
		}

		protected virtual void Validate ()
		{
			// Only the first gathered error is reported, and the list is cleared so the next round
			// starts empty.
			IsValid = _errors.Count == 0;
			Error = IsValid ? null : _errors [0];
			_errors.Clear ();
		}

		public virtual void Clear ()
		{
		}
	}
}
