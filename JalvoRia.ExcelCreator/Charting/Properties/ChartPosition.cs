/*
 * Holds eight integer position fields and has no logic of its own.
 */
namespace JalvoRia.Charting.Properties {
	public class ChartPosition {
		public int sx;
		public int sxh;
		public int sy;
		public int syv;
		public int ex;
		public int exh;
		public int ey;
		public int eyv;
	}
}
