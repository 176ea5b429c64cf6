/*
 * Base for list elements whose count attribute has to equal their number of children. On write,
 * count is created if it is missing and then set to mainNodeList.Count. ChangeRangeAddress
 * rewrites a single-cell or range reference after columns or rows are deleted or moved. It returns
 * the reference unchanged when it cannot be parsed or nothing moved, and null when the range
 * disappears.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// count 属性で子要素の数を持つ一覧要素の基本 (mergeCells, fonts, cellXfs など)。
	/// 書き出すとき count を mainNodeList の数に合わせる。
	/// </summary>
	internal class CT_countList : XlsxBase {
		internal XlsxBaseAttr count;

		// 書き出す前に数を合わせる
		internal override void WriteElement(XmlWriter writer) {
			if (count == null) {
				count = new XlsxBaseAttr();
				LearnAttribute("count", null, count, true, 0);
			}
			count.value = mainNodeList.Count.ToString();
			base.WriteElement(writer);
		}

		/// <summary>
		/// セル範囲 ("A1" / "A1:B2") を移動・削除に合わせて変更する。範囲が消えたら null
		/// </summary>
		internal static string ChangeRangeAddress(string reference, int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount) {
			int sx = -1, sy = -1, ex = -1, ey = -1, sRel = 0, eRel = 0;
			if (!XlsxShared.A1toXYW(reference, ref sx, ref sy, ref ex, ref ey, ref sRel, ref eRel)) {
				return reference;
			}
			int result = FormulaCtrl.ChangeAddressXYW(baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, ref sx, ref sy, sRel, ref ex, ref ey, eRel, true);
			if (result == 2) {
				return null;
			}
			if (result == 0) {
				return reference;
			}
			string name = new XlsxShared.Cells(sx, sy).GetName();
			// The end corner is appended only when it is set and differs from the start, so a
			// range that shrinks to one cell is written as a single-cell reference.
			if (ex >= 0 && ey >= 0 && (ex != sx || ey != sy)) {
				name += ":" + new XlsxShared.Cells(ex, ey).GetName();
			}
			return name;
		}
	}
}
