/*
 * Flags enum; All ORs the four single-bit kinds together, giving value 15.
 */
using System;

namespace WelriZo.Core.Data
{
	[Flags]
	public enum Filter
	{
		Product = 1 << 0,
		Brand = 1 << 1,
		Category = 1 << 2,
		User = 1 << 3,
		All = Product | Brand | Category | User
	}
}
