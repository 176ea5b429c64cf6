namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Read-only wrapper that only exposes the header's bounding rectangle.
	/// </summary>
	public sealed class MetafileHeader {
		private System.Drawing.Imaging.MetafileHeader source;

		internal MetafileHeader(System.Drawing.Imaging.MetafileHeader source) {
			this.source = source;
		}

		// Summary:
		//     Gets a bounding rectangle for an image.
		//
		// Returns:
		//     A System.Drawing.Rectangle that represents the bounding rectangle for an image.
		public System.Drawing.Rectangle Bounds { get { return source.Bounds; } }
	}
}
