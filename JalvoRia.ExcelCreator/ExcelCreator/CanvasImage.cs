/*
 * Holds one picture or chart to place on a sheet: its bytes, type, sheet number, coordinates and
 * size, plus a chart flag.
 */
namespace JalvoRia.ExcelCreator {
	using System;

	public class CanvasImage {
		public Type imageType;
		public byte[] imageBinary;
		public int x;
		public int y;
		public int ex;
		public int ey;
		public int sheetNo;
		public int offsetX;
		public int offsetY;
		public int width;
		public int height;
		public Charting.Properties.ChartPosition chartPosition;
		public bool isChart;
	}
}
