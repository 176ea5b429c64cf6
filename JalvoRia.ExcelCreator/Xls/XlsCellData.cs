namespace JalvoRia.Xls
{
	/// <summary>
	/// One cell of a sheet: its value and XF index. value is a string, an int (RK integer), a
	/// double, a bool, an XlsErrorValue, or null for a blank cell that only carries a format.
	/// A formula read from a file keeps its records (FORMULA and the SHRFMLA / ARRAY / STRING that
	/// follow) so that saving writes it back; value then holds the cached result.
	/// </summary>
	internal class XlsCellData
	{
		internal object value;
		internal ushort xf;
		internal byte[] formulaRecord;
		internal System.Collections.Generic.List<XlsRecord> formulaExtra;

		internal XlsCellData(object value, ushort xf)
		{
			this.value = value;
			this.xf = xf;
		}
	}

	/// <summary>Error value of a cell (#NULL! 0x00, #DIV/0! 0x07, #VALUE! 0x0F, ...).</summary>
	internal class XlsErrorValue
	{
		internal byte code;

		internal XlsErrorValue(byte code)
		{
			this.code = code;
		}

		public override string ToString()
		{
			switch (code)
			{
				case 0x00: return "#NULL!";
				case 0x07: return "#DIV/0!";
				case 0x0F: return "#VALUE!";
				case 0x17: return "#REF!";
				case 0x1D: return "#NAME?";
				case 0x24: return "#NUM!";
				default: return "#N/A";
			}
		}
	}

	/// <summary>A BIFF record kept as it was read: id and data (header not included).</summary>
	internal class XlsRecord
	{
		internal ushort id;
		internal byte[] data;

		internal XlsRecord(ushort id, byte[] data)
		{
			this.id = id;
			this.data = data;
		}
	}
}
