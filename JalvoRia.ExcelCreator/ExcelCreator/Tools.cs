/*
 * Holds stateless helpers shared across the library; their only data is the read-only default
 * palette of 66 entries. They round scaled numbers, convert colours between 0xRRGGBB and the
 * red-low-byte order of Win32, detect date and time number formats, build temporary file names and
 * parse integers the way C does. GetTextMetrics alone handles unmanaged GDI objects, through the
 * gdi32 imports at the end.
 */
namespace JalvoRia.ExcelCreator {

	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// 共通の補助関数（丸め、色の変換、テンポラリファイル名、GDI 呼出し）
	/// </summary>
	internal static class Tools {

		/// <summary>
		/// 既定のパレット（0～63 は xlsx の indexedColors の既定値、64 は黒、65 は白）。値は 0xRRGGBB
		/// </summary>
		private static readonly int[] defaultPalette = {
			0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
			0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
			0x800000, 0x008000, 0x000080, 0x808000, 0x800080, 0x008080, 0xC0C0C0, 0x808080,
			0x9999FF, 0x993366, 0xFFFFCC, 0xCCFFFF, 0x660066, 0xFF8080, 0x0066CC, 0xCCCCFF,
			0x000080, 0xFF00FF, 0xFFFF00, 0x00FFFF, 0x800080, 0x800000, 0x008080, 0x0000FF,
			0x00CCFF, 0xCCFFFF, 0xCCFFCC, 0xFFFF99, 0x99CCFF, 0xFF99CC, 0xCC99FF, 0xFFCC99,
			0x3366FF, 0x33CCCC, 0x99CC00, 0xFFCC00, 0xFF9900, 0xFF6600, 0x666699, 0x969696,
			0x003366, 0x339966, 0x003300, 0x333300, 0x993300, 0x993366, 0x333399, 0x333333,
			0x000000, 0xFFFFFF,
		};

		/// <summary>
		/// value / divisor を四捨五入します（0.5 は 0 から遠い方へ）。
		/// </summary>
		internal static int Round5( double value, double divisor ) {
			// Example: 7.5 / 1 gives 8 and -2.5 / 1 gives -3, where the default banker's rounding
			// would give 8 and -2.
			return (int)Math.Round( value / divisor, MidpointRounding.AwayFromZero );
		}

		/// <summary>
		/// value / divisor の小数部を切り捨てます（九捨十入）。
		/// </summary>
		internal static int Round9( double value, double divisor ) {
			// The cast truncates toward zero, so 7.9 gives 7 and -7.9 gives -7, not -8.
			return (int)( value / divisor );
		}

		/// <summary>
		/// Win32 の RGB マクロと同じ並び（赤が下位バイト）の色の値を作ります。
		/// </summary>
		internal static uint RGB( byte r, byte g, byte b ) {
			return (uint)( r | ( g << 8 ) | ( b << 16 ) );
		}

		/// <summary>
		/// 0xRRGGBB の色を赤が下位バイトの並びに変換します（赤と青を入れ替える。上位バイトは捨てる）。
		/// </summary>
		internal static int GetColorRGB( int color ) {
			// Example: 0x123456 gives 0x563412, and anything above the low 24 bits is dropped.
			return ( ( color >> 16 ) & 0xff ) | ( color & 0xff00 ) | ( ( color & 0xff ) << 16 );
		}

		/// <summary>
		/// 既定のパレットの色を取得します。範囲外の番号は黒。
		/// </summary>
		internal static System.Drawing.Color GetDefaultPalette( int index ) {
			int rgb = ( index >= 0 && index < defaultPalette.Length ) ? defaultPalette[ index ] : 0;
			return System.Drawing.Color.FromArgb( 255, ( rgb >> 16 ) & 0xff, ( rgb >> 8 ) & 0xff, rgb & 0xff );
		}

		/// <summary>
		/// 既定のパレットの色を、赤が下位バイトの並びで取得します。
		/// </summary>
		internal static uint GetDefaultPaletteRGB( int index ) {
			System.Drawing.Color color = GetDefaultPalette( index );
			// Index 2 (0xFF0000, red) therefore comes back as 0x0000FF.
			return RGB( color.R, color.G, color.B );
		}

		/// <summary>
		/// 表示形式が日付・時刻なら DataType.DATE を、それ以外なら dataType をそのまま返します。
		/// 引用符の中、\ _ * の次の文字、[ ] の中（[h] [mm] [ss] を除く）、General、指数の E は記号と見なしません。
		/// </summary>
		internal static int GetDataType( string format, int dataType ) {
			// The first date or time symbol found outside skipped text decides the result; a
			// format with none, such as "#,##0.00", keeps dataType.
			for ( int i = 0; i < format.Length; i++ ) {
				char c = format[ i ];
				switch ( c ) {
				case '"':
					int quote = format.IndexOf( '"', i + 1 );
					// An unclosed quote ends the scan, so the rest of the format is treated as
					// text.
					i = ( quote < 0 ) ? format.Length : quote;
					continue;
				case '\\':
				case '_':
				case '*':
					i++;
					continue;
				case '[':
					int close = format.IndexOf( ']', i + 1 );
					if ( close < 0 ) {
						return dataType;
					}
					string inside = format.Substring( i + 1, close - i - 1 ).ToLower();
					// Trim removes h, m and s only from the ends, so "[h]" and "[mm]" give DATE,
					// while "[Red]" stays "red" and is skipped.
					if ( inside.Length > 0 && inside.Trim( 'h', 'm', 's' ).Length == 0 ) {
						return (int)DataType.DATE;
					}
					i = close;
					continue;
				}
				if ( string.Compare( format, i, "General", 0, 7, StringComparison.OrdinalIgnoreCase ) == 0 ) {
					// Together with the loop's i++, this skips all seven letters, so the e in
					// General is not read as a date symbol.
					i += 6;
					continue;
				}
				switch ( char.ToLower( c ) ) {
				case 'e':
					// An e followed by a sign is an exponent, as in "0.00E+00", and is passed
					// over; any other e counts as a date symbol.
					if ( i + 1 < format.Length && ( format[ i + 1 ] == '+' || format[ i + 1 ] == '-' ) ) {
						continue;
					}
					return (int)DataType.DATE;
				case 'y':
				case 'm':
				case 'd':
				case 'h':
				case 's':
				case 'g':
					return (int)DataType.DATE;
				}
			}
			return dataType;
		}

		/// <summary>
		/// フォントの既定の行の高さ（ポイント）を取得します。View.GetDefaultRowHeight と同じ計算です。
		/// </summary>
		internal static double GetDefaultRowHeight( string fontName, double fontPoint ) {
			double fontRatio = 0;
			return View.GetDefaultRowHeight( fontName, fontPoint, ref fontRatio );
		}

		/// <summary>
		/// フォントを選択したデバイスコンテキストから TEXTMETRIC を取得します。
		/// </summary>
		internal static TEXTMETRIC GetTextMetrics( JalvoRia.Drawing.Graphics graphics, JalvoRia.Drawing.Font font ) {
			TEXTMETRIC textMetric;
			IntPtr hdc = graphics.GetHdc();
			IntPtr hFont = font.ToHfont();
			// The old object is selected back before DeleteObject because GDI does not delete a
			// font that is still selected into a device context.
			IntPtr hOld = SelectObject( hdc, hFont );
			GetTextMetricsW( hdc, out textMetric );
			SelectObject( hdc, hOld );
			DeleteObject( hFont );
			graphics.ReleaseHdc( hdc );
			return textMetric;
		}

		/// <summary>
		/// path の下のランダムなファイル名（prefix + 8 文字 + "." + extension）を fileName に設定します。
		/// ファイルは作成しません。
		/// </summary>
		internal static void GetRandomFileName( string path, string prefix, string extension, ref string fileName ) {
			// Path.GetRandomFileName returns an 8.3 name, and dropping its extension keeps the
			// eight random characters, so prefix "tmp" with extension "xml" gives tmp, eight
			// characters and ".xml".
			string name = prefix + Path.GetFileNameWithoutExtension( Path.GetRandomFileName() );
			if ( !string.IsNullOrEmpty( extension ) ) {
				name += "." + extension;
			}
			fileName = Path.Combine( path, name );
		}

		/// <summary>
		/// C の _wtoi と同じく、先頭の空白と符号のあとに続く数字だけを整数にします（数字が無ければ 0）。
		/// </summary>
		internal static int wtoi( string s ) {
			// Examples: "  -42abc" gives -42, "+7" gives 7, and "abc" or "-" gives 0.
			int i = 0;
			while ( i < s.Length && char.IsWhiteSpace( s[ i ] ) ) {
				i++;
			}
			bool minus = false;
			if ( i < s.Length && ( s[ i ] == '+' || s[ i ] == '-' ) ) {
				minus = ( s[ i ] == '-' );
				i++;
			}
			int value = 0;
			for ( ; i < s.Length && s[ i ] >= '0' && s[ i ] <= '9'; i++ ) {
				value = value * 10 + ( s[ i ] - '0' );
			}
			return minus ? -value : value;
		}

		[DllImport( "gdi32.dll" )]
		internal static extern IntPtr SelectObject( IntPtr hdc, IntPtr hgdiobj );

		[DllImport( "gdi32.dll" )]
		internal static extern bool DeleteObject( IntPtr hObject );

		[DllImport( "gdi32.dll", CharSet = CharSet.Unicode )]
		private static extern bool GetTextMetricsW( IntPtr hdc, out TEXTMETRIC lptm );
	}
}
