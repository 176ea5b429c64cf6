// Placeholder until the issue that owns xls (BIFF8) books replaces it: its callers use no members
// yet, so it declares none.
namespace JalvoRia.Xls
{
	/// <summary>
	/// One RK value of a MULRK record.
	/// </summary>
	internal struct RKREC
	{
	}
}
