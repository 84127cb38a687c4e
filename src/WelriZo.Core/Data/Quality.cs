/*
 * Flags enum; Pending is zero and Both combines Good and Best (3).
 */
using System;

namespace WelriZo.Core.Data
{
	[Flags]
	public enum Quality
	{
		Pending = 0,
		Good = 1 << 0,
		Best = 1 << 1,
		Avoid = 1 << 2,
		Both = Good | Best
	}
}
