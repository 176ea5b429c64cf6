/*
 * Keeps a sorted table of variable-name definitions, each with a name, a position (sx, sy), a
 * format and an optional text-box body. Lookups and inserts go through the SortArray base in
 * ChildCompare's order. GetVarIndexPosition finds the run of entries that share one name, and
 * ChangeAddress moves or drops entries when rows or columns shift.
 */
using System;
using System.Collections.Generic;
using JalvoRia.ExcelCreator;
namespace JalvoRia.Xlsx {

	// VarName定義同士をVarNameTableから参照するためのクラス
	internal class XlsxVarNameDef {
		internal string name = null; /* 変数名（大文字に変換して保持) */
		internal int sx; /* 変数名の定義元 (左上)*/
		internal int sy;
		internal int xf = 0; /* 変数の書式 */
		// TextBox の OLEObject を作成するためのもの
		internal int txtBoxId = 0; /* TextBox ID（'1'以上の連番), '0'（無指定) */
		internal CT_txBody txBody = null; /* TextBoxの内容 */
	}

	// 変数の使用位置を保持するテーブル
	internal class XlsxVarName : SortArray<XlsxVarNameDef> {

		internal List<XlsxVarNameDef> searchTable = new List<XlsxVarNameDef>();

		// 内容を複製して指定先に追加する
		internal void CopyTo(ref XlsxVarName s) {

			int n = searchTable.Count;

			for (int i = 0; i < n; ++i) {
				var copy = new XlsxVarNameDef();
				var source = searchTable[i];

				copy.name = source.name;
				copy.sx = source.sx;
				copy.sy = source.sy;
				copy.xf = source.xf;
				copy.txtBoxId = source.txtBoxId;

				// A fresh CT_txBody is filled from the source, so the copy does not hold the same
				// body object as the original.
				if (source.txBody != null) {

					if (copy.txBody == null) {
						copy.txBody = new CT_txBody();
					}

					copy.txBody.Copy(source.txBody);
				}

				// Appended at the end without a sorted insert; into an empty target this keeps the
				// source's order.
				s.searchTable.Add(copy);
			}
		}

		protected override void Dispose(bool disposing) {

			if (!disposed) {

				if (disposing) {

					searchTable.Clear();
					searchTable = null;
				}

			}
			base.Dispose(disposing);
		}


		internal int SearchVarNameNo(XlsxVarNameDef varNameDef, bool isCreate) {

			int no = this.BinarySearch(varNameDef, SearchMode.FindOnly, searchTable);

			if (no >= 0) {
				return no;
			}

			if (!isCreate) {
				return -1;
			}

			// A missing definition is inserted at its sorted place only when isCreate is set; the
			// result is whatever SortedAddChild returns.
			return this.SortedAddChild(varNameDef, searchTable);
		}

		// 指定名と一致するVarName位置を探し、その開始位置と個数
		internal bool GetVarIndexPosition(string s, ref int startPos, ref int varCount) {

			if (s == null) { // nullは該当なし
				return false;
			}

			XlsxVarNameDef test = new XlsxVarNameDef();
			test.name = s;

			var no = this.BinarySearch(test, SearchMode.FindOfStartPos, searchTable);
			if (no < 0) {
				return false;
			}

			varCount = 0;
			startPos = no;

			int n = searchTable.Count;

			// Counts consecutive entries whose names match ignoring case; e.g. with names A, B, b,
			// C and a search for "B" that returns 1, startPos is 1 and varCount is 2.
			for (int i = no; i < n; ++i) {

				if (string.Compare(s, searchTable[i].name, StringComparison.OrdinalIgnoreCase) != 0) {
					break;
				}

				varCount += 1;
			}

			return varCount > 0;
		}

		internal XlsxVarNameDef GetVarNameDef(int index) {

			if (index < 0 || index >= searchTable.Count) {
				return null;
			}

			return searchTable[index];
		}

		/// <summary>
		/// Orders by name ignoring case, then text-box id, then sy, then sx. Entries with the same
		/// name and a nonzero id but different txBody objects never compare equal, so each body
		/// keeps its own entry.
		/// </summary>
		internal override int ChildCompare(XlsxVarNameDef item1, XlsxVarNameDef item2) {
			int result = string.Compare(item1.name, item2.name, StringComparison.OrdinalIgnoreCase);
			if (result != 0) {
				return result;
			}

			result = item1.txtBoxId - item2.txtBoxId;
			if (result != 0) {
				return result;
			}

			// TextBox変数名はTextBoxごとに一つのみ
			if (item1.txtBoxId != 0 && item1.txBody != item2.txBody) {
				return -1;
			}

			result = item1.sy - item2.sy;
			if (result != 0) {
				return result;
			}

			return item1.sx - item2.sx;
		}


		// 行の挿入または列の挿入・削除があった場合呼び出される
		// 新しい位置情報となるように書き換える
		internal bool ChangeAddress(int baseX, int baseY,
			int deleteXCount, int deleteYCount, int moveXCount, int moveYCount) {

			int n = this.searchTable.Count;
			bool isChanged = false;

			for (int i = 0; i < n; ++i) {

				var item = this.searchTable[i];
				if (item == null) {
					continue;
				}

				var wavePosY = item.sy;
				var wavePosX = item.sx;

				// sx and sy are updated in place through ref. Only the return code is used:
				// nonzero marks a change and 2 drops the entry.
				int err = FormulaCtrl.ChangeAddressXYW(baseX, baseY,
					deleteXCount, deleteYCount, moveXCount, moveYCount,
					ref item.sx, ref item.sy, 3, ref wavePosX, ref wavePosY, 3, false);

				if (err != 0) {
					isChanged = true;
				}

				// 削除対象のタグ
				if (err == 2) {
					this.searchTable.RemoveAt(i);
					// Stepping i and n back keeps the entry that slid into slot i from being
					// skipped.
					--i;
					--n;
				}
			}

			return isChanged;
		}
	}
}
