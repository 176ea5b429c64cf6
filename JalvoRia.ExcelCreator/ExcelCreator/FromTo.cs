/*
 * Parses a page list such as "1-3,5" into numeric ranges and answers membership, the highest page
 * and the page count. The constructor appends a comma so that every range ends with one. Get
 * consumes one range per call from workInfo, and First must reset workInfo before the first call.
 * Check, Max and Total each call First and run Get to the end, so they discard any iteration in
 * progress.
 */
namespace JalvoRia.ExcelCreator {

	using System;

	/// <summary>
	/// "1-3,5" 形式のページ範囲指定を扱います
	/// </summary>
	public class FromTo {

		private string pageInfo;
		private string workInfo;

		/// <summary>
		/// ページ範囲指定を格納します
		/// </summary>
		/// <param name="page">"1-3,5" などの形式</param>
		public FromTo( string page ) {
			pageInfo = page;
			pageInfo += ",";
			pageInfo = pageInfo.Trim();
		}

		/// <summary>
		/// 先頭の範囲から読み出すように戻します
		/// </summary>
		public void First() {
			workInfo = pageInfo;
		}

		/// <summary>
		/// 次の範囲を取得します
		/// </summary>
		/// <param name="from">開始ページ</param>
		/// <param name="to">終了ページ</param>
		/// <returns>取得できれば、<c>true</c></returns>
		public bool Get( ref int from, ref int to ) {
			string work = workInfo;

			int commaPos = work.IndexOf( ',' );
			// An empty segment, as in "1,,3" or a leading comma, ends iteration just like the end
			// of the list.
			if ( commaPos <= 0 ) {
				return false;
			}

			string range = workInfo.Substring( 0, commaPos );

			int hyphenPos = range.IndexOf( '-' );
			// A segment without an inner hyphen is a single page, so "5" gives from = to = 5. A
			// hyphen at position 0 also lands here and is parsed as a negative number.
			if ( hyphenPos <= 0 ) {
				try {
					from = Convert.ToInt32( range );
				} catch {
					return false;
				}
				to = from;
			} else {
				string fromText = range.Substring( 0, hyphenPos );
				try {
					from = Convert.ToInt32( fromText );
				} catch {
					return false;
				}

				string toText = range.Substring( hyphenPos + 1, range.Length - ( hyphenPos + 1 ) );
				try {
					to = Convert.ToInt32( toText );
				} catch {
					return false;
				}
			}

			workInfo = work.Substring( commaPos + 1, workInfo.Length - ( commaPos + 1 ) );
			return true;
		}

		/// <summary>
		/// 指定したページが範囲に含まれるか調べます
		/// </summary>
		/// <param name="page">ページ</param>
		/// <returns>含まれれば、<c>true</c></returns>
		public bool Check( int page ) {
			First();

			int from = 0;
			int to = 0;
			while ( Get( ref from, ref to ) ) {
				if ( ( page >= from ) && ( page <= to ) ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 最大のページ番号を取得します
		/// </summary>
		public int Max {
			get {
				int max = 0;
				First();

				int from = 0;
				int to = 0;
				while ( Get( ref from, ref to ) ) {
					if ( max < to ) {
						max = to;
					}
				}
				return max;
			}
		}

		/// <summary>
		/// 範囲に含まれるページ数の合計を取得します
		/// </summary>
		public int Total {
			get {
				int total = 0;
				First();

				int from = 0;
				int to = 0;
				while ( Get( ref from, ref to ) ) {
					// For "1-3,5" the ranges add 3 + 1, so the total is 4.
					total += to - from + 1;
				}
				return total;
			}
		}

		/// <summary>
		/// 範囲指定の書式が正しいか
		/// </summary>
		public bool IsValid {
			get {
				if ( ( pageInfo[ 0 ] < '0' ) || ( pageInfo[ 0 ] > '9' ) ) {
					return false;
				}

				int i;
				int len = pageInfo.Length;
				for ( i = 0; i < len; i++ ) {
					if ( ( pageInfo[ i ] != '-' ) && ( pageInfo[ i ] != ' ' ) && ( pageInfo[ i ] != ',' ) ) {
						if ( ( pageInfo[ i ] < '0' ) || ( pageInfo[ i ] > '9' ) ) {
							return false;
						}
					}
				}

				// Here i equals the length, so i - 2 points at the character before the appended
				// comma; input "1-" fails because that character is a hyphen.
				if ( ( pageInfo[ i - 2 ] < '0' ) || ( pageInfo[ i - 2 ] > '9' ) ) {
					return false;
				}
				return true;
			}
		}
	}
}
