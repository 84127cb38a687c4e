/*
 * Flags enum where None is zero and each channel is one bit.
 */
using System;

namespace WelriZo.Core.Data
{
	[Flags]
	public enum Availability
	{
		None = 0,
		Stores = 1 << 0,
		Online = 1 << 1,
		Phone = 1 << 2,
		ThirdParty = 1 << 3
	}
}
