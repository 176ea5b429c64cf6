/*
 * Pairs a color name with a 16-bit color value.
 */
namespace JalvoRia.ExcelCreator {
	using System;

	internal struct ColorTable {
		internal string colorName;
		internal Int16 color;

		public ColorTable(string s, Int16 c) {
			colorName = s;
			color = c;
		}
	}
}
