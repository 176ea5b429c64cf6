namespace JalvoRia.Xls
{
	/// <summary>
	/// One RK value of a MULRK record: the XF index and the RK number.
	/// </summary>
	internal struct RKREC
	{
		internal ushort ixfe;
		internal int rk;
	}
}
