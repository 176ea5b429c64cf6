/*
 * Stores text as a list of uint code points, folding a base character and a following Unicode
 * variation selector into one element. Append decodes UTF-16 and drops broken surrogates, and also
 * control characters when allowSystemCode is false. It then merges each selector into the
 * preceding character with MekeCodeWithUvs. GetCodeWithUVS and ConvertFromUtf32 split such an
 * element back into two code points for ToString. Length, indexing and Substring therefore count
 * these combined elements, not UTF-16 chars.
 */
namespace JalvoRia.ExcelCreator {
	using System;

	using System.Collections;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// Unicode IVS文字を扱う文字列クラス
	/// </summary>
	public class UVSString : IEnumerable<uint> {
		/// <summary>
		/// Unicode IVS文字を含むかどうかを返す
		/// </summary>
		/// <param name="ch">文字を示す数値。</param>
		/// <returns>IVSならTrue、それ以外ならfalse</returns>
		public static bool IsCodeWithUVS( uint ch ) {
			// Bit 30 marks an element that carries a selector. Bits 22 to 29 say which selector,
			// and the low 22 bits hold the base, which is wide enough for any code point up to
			// 0x10FFFF.
			if ( ( ch & 0x40000000 ) != 0 ) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// 指定された文字をBase文字とUVS文字列に変換する
		/// </summary>
		/// <param name="ch">文字を示す数値</param>
		/// <returns>Base文字とUVS文字を配列に格納して返す</returns>
		public static uint[] GetCodeWithUVS( uint ch ) {
			if ( !IsCodeWithUVS( ch ) ) {
				return new uint[] { ch };
			}

			// MekeCodeWithUvs stores U+E01EF as 0x1EF << 22, so this field reads 0xEF and gives
			// back 0xE0100 | 0xEF. It stores U+FE0F as 0x1FF << 22; the field then reads 0xFF,
			// which is above 0xEF, and gives 0xFE00 | 0xF.
			uint uvsCodePoint = ( ch & 0x3fc00000 ) >> 22;
			uint uvcode = 0;
			if ( uvsCodePoint >= 0 && uvsCodePoint <= 0xef ) {
				// Unicode IVS
				uvcode = 0xe0100 | uvsCodePoint;
			} else {
				// Unicode VS
				uvcode = 0xfe00 | uvsCodePoint & 0xf;
			}
			return new uint[] { GetBaseCodePoint( ch ), uvcode };
		}

		/// <summary>
		/// Unicode に IVS 情報が含まれている場合、下位22ビットのコードポイントを返す。
		/// </summary>
		/// <param name="ch">文字を示す数値</param>
		public static uint GetBaseCodePoint( uint ch ) {
			return ch & 0x3fffff;
		}

		/// <summary>
		/// 指定された文字をBase文字とUVS文字列に変換して出力する
		/// </summary>
		/// <param name="ch">文字を示す数値</param>
		/// <returns>文字を含んだString</returns>
		public static string ConvertFromUtf32( uint ch ) {

			StringBuilder sb = new StringBuilder();

			foreach ( uint chx in GetCodeWithUVS( ch ) ) {
				sb.Append( Char.ConvertFromUtf32( (int)chx ) );
			}
			return sb.ToString();
		}

		private List<uint> internalCodepointList = new List<uint>();
		private bool allowSystemCode = true;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UVSString() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="value">文字列</param>
		public UVSString( string value ) : this( value, true ) { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="value">文字列</param>
		/// <param name="allowSystemCode">システム用文字列を取り込むか。falseで除外する。</param>
		public UVSString( string value, bool allowSystemCode ) {
			this.allowSystemCode = allowSystemCode;
			Set( value );
		}
		/// <summary>
		/// Takes the elements as they are, with no decoding or selector folding; Clone and
		/// Substring use it.
		/// </summary>
		private UVSString( uint[] value, bool allowSystemCode ) {
			this.allowSystemCode = allowSystemCode;
			internalCodepointList.AddRange( value );
		}
		/// <summary>
		/// 添字でアクセスする。コードポイントを返す
		/// </summary>
		/// <param name="index">位置</param>
		public uint this[ int index ] {
			get {
				return internalCodepointList[ index ];
			}
		}
		/// <summary>
		/// 文字列
		/// </summary>
		public string Value {
			set { Set( value ); }
		}

		/// <summary>
		/// 要素数
		/// </summary>
		public int Length { get { return internalCodepointList.Count; } }

		/// <summary>
		/// 文字列を返す
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			foreach ( uint codepoint in internalCodepointList ) {
				sb.Append( ConvertFromUtf32( codepoint ) );
			}
			return sb.ToString();
		}

		/// <summary>
		/// 比較
		/// </summary>
		public override bool Equals( object obj ) {
			// Equals(object) keeps reference equality, while == reaches the Equals(UVSString)
			// overload and compares element by element.
			return base.Equals( obj );
		}

		/// <summary>
		/// ハッシュコードを返す
		/// </summary>
		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// 2つのUVSStringを連結する
		/// </summary>
		public static UVSString operator +( UVSString a, UVSString b ) {
			UVSString result = a.Clone();
			result.internalCodepointList.AddRange( b.internalCodepointList.ToArray() );
			return result;
		}

		/// <summary>
		/// UVSStringに文字列を連結する
		/// </summary>
		public static UVSString operator +( UVSString a, string b ) {
			UVSString result = a.Clone();
			// Append reads only b, so a selector at the start of b is dropped rather than folded
			// into the last element of a.
			result.Append( b );
			return result;
		}

		/// <summary>
		/// UVSStringにコードポイントを連結する
		/// </summary>
		public static UVSString operator +( UVSString a, int b ) {
			UVSString result = a.Clone();
			// The int is added unchanged, with no surrogate or selector handling.
			result.internalCodepointList.Add( ( uint ) b );
			return result;
		}

		/// <summary>
		/// 2つのUVSStringが一致しているかを調べる
		/// </summary>
		public static bool operator ==( UVSString a, UVSString b ) {
			if ( object.ReferenceEquals( a, null ) ) {
				return object.ReferenceEquals( b, null );
			}
			return a.Equals( b );
		}

		/// <summary>
		/// 2つのUVSStringが一致していないかを調べる
		/// </summary>
		public static bool operator !=( UVSString a, UVSString b ) {
			return !( a == b );
		}

		/// <summary>
		/// コードポイントへの参照を返す。
		/// </summary>
		public IEnumerator<uint> GetEnumerator() {
			foreach ( uint ch in internalCodepointList ) {
				yield return ch;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// UVS 情報を持つ文字を含むか
		/// </summary>
		public bool IsContainedUVS() {
			if ( internalCodepointList == null ) {
				return false;
			}

			foreach ( uint ch in internalCodepointList ) {
				if ( IsCodeWithUVS( ch ) ) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 複製を返す
		/// </summary>
		public UVSString Clone() {
			return new UVSString( internalCodepointList.ToArray(), allowSystemCode );
		}

		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="b">比較対象</param>
		public bool Equals( UVSString b ) {
			if ( b == null ) {
				return false;
			}

			if ( internalCodepointList.Count != b.internalCodepointList.Count ) {
				return false;
			}

			for ( int i = 0; i < internalCodepointList.Count; i++ ) {
				if ( internalCodepointList[ i ] != b.internalCodepointList[ i ] ) {
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// 部分文字列を作る
		/// </summary>
		public UVSString Substring( int start ) {
			return Substring( start, internalCodepointList.Count - start );
		}

		/// <summary>
		/// 部分文字列を作る
		/// </summary>
		public UVSString Substring( int start, int length ) {
			// Start and length count elements, so a character and its selector are never split
			// apart.
			uint[] result = new uint[ length ];
			internalCodepointList.CopyTo( start, result, 0, result.Length );
			return new UVSString( result, allowSystemCode );
		}

		/// <summary>
		/// 前後の空白を取り除く
		/// </summary>
		public UVSString Trim() {
			// Trim and TrimEnd go through ToString and back through Set, so the result is decoded
			// and folded again with this instance's allowSystemCode.
			return new UVSString( this.ToString().Trim(), allowSystemCode );
		}

		/// <summary>
		/// 末尾の指定文字を取り除く
		/// </summary>
		public UVSString TrimEnd( char ch ) {
			return new UVSString( this.ToString().TrimEnd( ch ), allowSystemCode );
		}

		/// <summary>
		/// 指定文字の位置を返す
		/// </summary>
		public int IndexOf( char value ) {
			return IndexOf( value.ToString() );
		}

		/// <summary>
		/// 指定文字列の位置を返す
		/// </summary>
		public int IndexOf( string value ) {
			// The UTF-16 offset found in ToString is turned into an element index by subtracting
			// each element's UTF-16 length. For [0x4000845B, 'a'] the text has 3 chars before "a",
			// so pos goes from 3 to 0 and 1 is returned. A match that starts inside an element
			// drives pos below zero and gives -1.
			int pos = ToString().IndexOf( value );
			if ( pos < 0 ) {
				return -1;
			}

			for ( int i = 0; i < internalCodepointList.Count; i++ ) {
				if ( pos == 0 ) {
					return i;
				} else if ( pos < 0 ) {
					return -1;
				} else {
					pos = pos - ConvertFromUtf32( internalCodepointList[ i ] ).Length;
				}
			}
			return -1;
		}

		private void Set( string value ) {
			internalCodepointList.Clear();
			Append( value );
		}

		private void Append( string value ) {

			List<long> codePointList = new List<long>();
			long codePoint = -1;

			foreach ( char ch in value ) {
				// A pending high surrogate combines with a following low surrogate: D840 DC0B
				// gives ((0xD840 - 0xD800) << 10) + 0x0B + 0x10000 = 0x2000B. Otherwise the high
				// surrogate is dropped and the current char is read afresh.
				if ( codePoint >= 0xd800 && codePoint <= 0xdbff ) {
					codePoint = ( ch < 0xdc00 || ch > 0xdfff ) ? -1 : ( ( codePoint - 0xd800 ) << 10 ) + ( ch - 0xdc00 ) + 0x10000;
				}

				if ( codePoint == -1 ) {
					codePoint = ch;
				}

				// A high surrogate waits for the next char. A lone low surrogate, or a control
				// char below 0x20 when allowSystemCode is false, is recorded as -1 so the second
				// pass skips it. A high surrogate at the very end is never recorded.
				if ( codePoint < 0xd800 || codePoint > 0xdbff ) {
					if ( codePoint >= 0xdc00 && codePoint <= 0xdfff ) {
						codePoint = -1;
					}
					if ( codePoint < 0x20 && !allowSystemCode ) {
						codePoint = -1;
					}
					codePointList.Add( codePoint );
					codePoint = -1;
				}
			}

			// The second pass skips -1 entries and any selector standing alone. A base of 0x20 or
			// above followed by a selector absorbs it, and the index skips over the selector; 'A'
			// followed by U+FE0F becomes 0x41 | (0x1FF << 22).
			for ( int i = 0; i < codePointList.Count; i++ ) {
				codePoint = codePointList[ i ];
				if ( codePoint != -1 ) {
					if ( codePoint < 0xe0100 || codePoint > 0xe01ef ) {
						if ( codePoint < 0xfe00 || codePoint > 0xfe0f ) {
							if ( codePoint >= 0x20 && i + 1 < codePointList.Count ) {
								long newCodepoint = MekeCodeWithUvs( codePoint, codePointList[ i + 1 ] );
								if ( codePoint != newCodepoint ) {
									codePoint = newCodepoint;
									i++;
								}
							}
							internalCodepointList.Add( ( uint ) codePoint );
						}
					}
				}
			}

		}

		/// <summary>
		/// Baseコードとの組み合わせからコードポイントに拡張情報を加味したコードを作る
		/// </summary>
		/// <param name="codepoint">Baseコード</param>
		/// <param name="nextCodepoint">後続のコードポイント</param>
		public static long MekeCodeWithUvs( long codepoint, long nextCodepoint ) {
			// The selector's low byte goes into bits 22 to 29, and the added 0x100 or 0x1F0 sets
			// bit 30, so U+E0100 yields 0x100 << 22 = 0x40000000. Any other nextCodepoint returns
			// codepoint unchanged, which is how Append tells that no merge happened.
			if ( nextCodepoint >= 0xe0100 && nextCodepoint <= 0xe01ef ) {
				long uvsCodePoint = ( ( nextCodepoint & 0xff ) | 0x100 ) << 22;
				codepoint |= uvsCodePoint;
			} else if ( nextCodepoint >= 0xfe00 && nextCodepoint <= 0xfe0f ) {
				long uvsCodePoint = ( ( nextCodepoint & 0xff ) | 0x1f0 ) << 22;
				codepoint |= uvsCodePoint;
			}
			return codepoint;
		}
	}
}
