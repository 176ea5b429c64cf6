namespace JalvoRia.Xls
{
	/// <summary>
	/// Base of the BIFF / Escher record classes: the buffer a record was read from and its offset
	/// there, so Update can write fields back in place.
	/// </summary>
	internal class XlsBase
	{
		internal byte[] data;
		internal int index;

		/// <summary>
		/// The buffer the record was read from; the record classes write their own fields instead.
		/// </summary>
		internal virtual byte[] GetBytes()
		{
			return data;
		}

		internal virtual bool SetBytes(byte[] bytes)
		{
			return SetBytes(bytes, 0);
		}

		/// <summary>
		/// Keeps the source buffer and offset only; the record classes read their fields after this.
		/// </summary>
		internal virtual bool SetBytes(byte[] bytes, int index)
		{
			this.data = bytes;
			this.index = index;
			return true;
		}
	}
}
