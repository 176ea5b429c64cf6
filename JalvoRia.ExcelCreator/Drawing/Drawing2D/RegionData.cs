namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// The Data setter writes straight into the wrapped GDI+ RegionData.
	/// </summary>
	public sealed class RegionData {
		private System.Drawing.Drawing2D.RegionData source;

		internal RegionData(System.Drawing.Drawing2D.RegionData source) {
			this.source = source;
		}

		// Summary:
		//     Gets or sets an array of bytes that specify the information that makes up this
		//     System.Drawing.Drawing2D.RegionData object.
		//
		// Returns:
		//     An array of bytes that represents the information that makes up this System.Drawing.Drawing2D.RegionData
		//     object.
		public byte[] Data { get { return source.Data; } set { source.Data = value; } }
	}

}
