/*
 * Holds a single cell or a rectangular range as zero-based column and row numbers, together with
 * its A1-style address, and converts in either direction. The numeric constructors build the
 * address with PosToAddress, and the string constructor parses it with AddressToPos and
 * GetPosition. The coordinates live in a Rectangle whose Width and Height carry the end column and
 * end row rather than sizes, and -1 in any slot means that part is absent. Every constructor calls
 * Initialize first, so unset parts start at -1 and the address starts empty.
 */
namespace JalvoRia.ExcelCreator {
	using System;
	using System.Drawing;

	/// <summary>
	/// セルデータの検索座標を格納します。
	/// コンストラクタは座標を見て、"A1:B2" などの形式にして cellString に格納
	/// </summary>
	public class CellPosition {

		/// <summary>
		/// Holds the A1-style address, or the name passed to the named constructor, or empty when
		/// parsing threw.
		/// </summary>
		private string cellString;
		private Rectangle cellRectangle;
		private string varName;

		/// <summary>
		/// CellPosition.cellRectangle に桁、行まで座標を代入する
		/// </summary>
		/// <param name="sx">桁</param>
		/// <param name="sy">行</param>
		public CellPosition( int sx, int sy ) {
			Initialize();

			cellRectangle.X = sx;
			cellRectangle.Y = sy;
			// Width and Height store the end column and row, so a single cell repeats its start
			// coordinates here.
			cellRectangle.Width = sx;
			cellRectangle.Height = sy;

			cellString = PosToAddress( sx, sy, sx, sy );
		}

		/// <summary>
		/// CellPosition.cellRectangle に座標を代入する
		/// </summary>
		public CellPosition( int sx, int sy, int ex, int ey ) {
			Initialize();

			cellRectangle.X = sx;
			cellRectangle.Y = sy;

			// The range collapses to the start cell only when both ends are negative; a single
			// negative end is passed on as it is.
			if ( ( ex < 0 ) && ( ey < 0 ) ) {
				ex = sx;
				ey = sy;
			}

			cellRectangle.Width = ex;
			cellRectangle.Height = ey;

			cellString = PosToAddress( sx, sy, ex, ey );
		}

		/// <summary>
		/// "A1:B2" や "A1" などのアドレス文字列から座標を設定する
		/// </summary>
		/// <param name="cell">"A1:B2" などの形式</param>
		public CellPosition( string cell ) {
			Initialize();

			int sx = -1;
			int sy = -1;
			int ex = -1;
			int ey = -1;

			// AddressToPos leaves -1 for any part it cannot read, and it returns false only when
			// it threw, as for a null string.
			bool r = AddressToPos( cell, ref sx, ref sy, ref ex, ref ey );
			cellRectangle.X = sx;
			cellRectangle.Y = sy;
			cellRectangle.Width = ex;
			cellRectangle.Height = ey;

			if ( r ) {
				// The input is stored as given, keeping any $ signs and lowercase letters; only
				// the coordinates are normalised.
				cellString = cell;
			} else {
				// 渡された値はエラーなので、空にして格納する
				cellString = "";
			}
		}

		/// <summary>
		/// CellPosition.cellRectangle に座標を代入する
		/// </summary>
		/// <param name="name">名前</param>
		public CellPosition( string name, int sx, int sy, int ex, int ey ) {
			Initialize();

			// No address is built here, so CellString returns the name instead.
			cellString = name;

			cellRectangle.X = sx;
			cellRectangle.Y = sy;
			cellRectangle.Width = ex;
			cellRectangle.Height = ey;
		}

		/// <summary>
		/// 矩形から座標を設定する
		/// </summary>
		/// <param name="rect">開始桁行と終了桁行</param>
		public CellPosition( Rectangle rect ) {
			Initialize();
			cellRectangle = rect;
			cellString = PosToAddress( cellRectangle.X, cellRectangle.Y, cellRectangle.Width, cellRectangle.Height );
		}

		/// <summary>
		/// 開始桁を取得します。
		/// </summary>
		public int sx {
			get { return cellRectangle.X; }
		}

		/// <summary>
		/// 開始行を取得します。
		/// </summary>
		public int sy {
			get { return cellRectangle.Y; }
		}

		/// <summary>
		/// 終了桁を取得します。
		/// </summary>
		public int ex {
			get { return cellRectangle.Width; }
		}

		/// <summary>
		/// 終了行を取得します。
		/// </summary>
		public int ey {
			get { return cellRectangle.Height; }
		}

		/// <summary>
		/// A1形式のアドレスを取得します
		/// </summary>
		public string CellString {
			get { return cellString; }
		}

		public string VarName {
			get { return varName; }
			set { varName = value; }
		}

		/// <summary>
		/// 初期値
		/// </summary>
		private void Initialize() {
			cellRectangle = new Rectangle( -1, -1, -1, -1 );
			cellString = "";
		}

		/// <summary>
		/// 桁行の位置からアドレス名に変更する
		/// </summary>
		/// <remarks>
		/// 番号は０から始まる
		/// </remarks>
		private string PosToAddress( int sx, int sy ) {
			return PosToAddress( sx, sy, sx, sy );
		}

		/// <summary>
		/// 桁行の位置からアドレス名に変更する
		/// </summary>
		/// <remarks>
		/// 番号は０から始まる
		/// </remarks>
		private string PosToAddress( int sx, int sy, int ex, int ey ) {
			string retBuf = "";

			bool usedBeginColumn = false;
			bool usedBeginRow = false;
			bool usedEndColumn = false;
			bool usedEndRow = false;

			// Column letters come from modular arithmetic on sx + 1. For sx = 0, idx = 16874 and
			// 16874 % 26 = 0 gives "A". For sx = 26, idx = 16900 gives c2 = 0 and c3 = 0, so "AA".
			// For sx = 702, idx % 17576 = 0 gives "AAA". The second letter is added only past 26
			// columns and the third only past 702.
			if ( sx >= 0 ) {
				int idx = 16873 + sx + 1;
				int c1 = ( idx % 17576 ) / 676;
				int c2 = ( idx % 676 ) / 26;
				int c3 = ( idx % 26 );

				if ( ( sx + 1 ) > 702 ) {
					retBuf = new string( new char[] { (char)( 'A' + c1 ) } );
				}

				if ( ( sx + 1 ) > 26 ) {
					retBuf += new string( new char[] { (char)( 'A' + c2 ) } );
				}

				retBuf += new string( new char[] { (char)( 'A' + c3 ) } );

				usedBeginColumn = true;
			}

			// Rows are written one-based, so sy = 0 becomes "1"; a negative column with a valid
			// row yields a row-only address such as "5".
			if ( sy >= 0 ) {

				retBuf += ( sy + 1 ).ToString();

				usedBeginRow = true;
			}

			// xyの両方とも例外だったら
			if ( retBuf == "" ) {
				return "";
			}

			// The end part is added only when it differs from the start, so (0,0,0,0) stays "A1".
			if ( ( sx != ex ) || ( sy != ey ) ) {

				string tmpBuf = "";

				if ( ex >= 0 ) {
					int idx = 16873 + ex + 1;
					int c1 = ( idx % 17576 ) / 676;
					int c2 = ( idx % 676 ) / 26;
					int c3 = ( idx % 26 );

					if ( ( ex + 1 ) > 702 ) {
						tmpBuf = new string( new char[] { (char)( 'A' + c1 ) } );
					}

					if ( ( ex + 1 ) > 26 ) {
						tmpBuf += new string( new char[] { (char)( 'A' + c2 ) } );
					}

					tmpBuf += new string( new char[] { (char)( 'A' + c3 ) } );

					usedEndColumn = true;
				}
				if ( ey >= 0 ) {

					tmpBuf += ( ey + 1 ).ToString();

					usedEndRow = true;
				}

				// The end must have the same shape as the start. A column-only or row-only start
				// needs the same kind of end, and a full start needs an end with both parts or
				// with neither. So (0,0,2,-1) returns empty, while (0,-1,2,-1) gives "A:C".
				if ( usedBeginColumn != usedBeginRow ) {
					if ( ( usedBeginColumn != usedEndColumn ) || ( usedBeginRow != usedEndRow ) ) {
						return "";
					}
				} else {
					if ( usedEndColumn != usedEndRow )
						return "";
				}

				// An end with both parts negative leaves tmpBuf empty, so (0,0,-1,-1) gives just
				// "A1".
				if ( tmpBuf != "" ) {
					retBuf += ":" + tmpBuf;
				}
			}

			return retBuf;
		}

		/// <summary>
		/// "A1" や "A1:B2" などの文字列から、桁行に変換します
		/// </summary>
		private bool AddressToPos( string cell, ref int sx, ref int sy, ref int ex, ref int ey ) {
			try {


				// Case and surrounding spaces are normalised and $ signs dropped, so " $b$2 " is
				// read as B2; only the first colon splits the start from the end.
				string addr = cell.ToUpper().Trim();
				addr = addr.Replace( "$", "" );

				string startCp = addr;
				string endCp = "";

				int i = addr.IndexOf( ':' );

				if ( i >= 0 ) {
					startCp = addr.Substring( 0, i );
					endCp = addr.Substring( i + 1, addr.Length - i - 1 );
				}

				var p = GetPosition( startCp );

				// The end is read only when the start yielded a column or a row. If the end yields
				// neither, ex and ey keep the start values copied above, and the range collapses
				// to one cell.
				if ( ( p.X >= 0 ) || ( p.Y >= 0 ) ) {
					sy = ey = p.Y;
					sx = ex = p.X;

					if ( endCp.Length != 0 ) {
						p = GetPosition( endCp );
						if ( ( p.X >= 0 ) || ( p.Y >= 0 ) ) {
							ey = p.Y;
							ex = p.X;
						}
					}
				}
			} catch {
				sx = sy = ex = ey = -1;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads up to three leading letters as a column and the rest as a one-based row, each -1
		/// when missing. The array starts as {0,24,25} and each letter shifts in from the right.
		/// For "A" it becomes {24,25,0}, and (24*676 + 25*26 + 0 + 703) % 17576 = 1, so X = 0; for
		/// "AA" the sum is 27, giving X = 26. With no letters the whole string is parsed as the
		/// row, so "5" gives X = -1 and Y = 4.
		/// </summary>
		private Point GetPosition( string cell ) {
			Point result = new Point( -1, -1 );

			int[] c = new int[] { 0, 24, 25 };
			int i;
			for ( i = 0; i < 3; i++ ) {
				if ( i >= cell.Length ) {
					break;
				}
				// The loop also stops after three letters, so for "AAAA1" the remainder "A1" fails
				// to parse and the row stays -1.
				if ( ( cell[ i ] < 'A' ) || ( cell[ i ] > 'Z' ) ) {
					break;
				}

				c[ 0 ] = c[ 1 ];
				c[ 1 ] = c[ 2 ];
				c[ 2 ] = cell[ i ] - 'A';
			}
			if ( i > 0 ) {
				int sy = ( c[ 0 ] * 676 + c[ 1 ] * 26 + c[ 2 ] + 703 ) % 17576;
				result.X = ( sy - 1 );
			}

			int y;
			if ( int.TryParse( cell.Substring( i ), out y ) ) {
				result.Y = ( y - 1 );
			}

			return result;
		}
	}
}
