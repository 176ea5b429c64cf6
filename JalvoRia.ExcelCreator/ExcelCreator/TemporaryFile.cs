/*
 * Manages one temporary file at a time. Create picks an unused random name and opens it, and Read,
 * Write and Seek work directly on the open FileStream. BlockWrite collects bytes in a 16 KiB
 * buffer that reaches the file only when the buffer fills or on Close. Dispose closes the stream
 * and deletes the file, and Create calls it first, so creating again removes the previous file.
 */
namespace JalvoRia.ExcelCreator {

	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// 一時ファイル関係の処理を集めたクラスです
	/// </summary>
	public class TemporaryFile {
		private string temporaryPath = "";

		private string temporaryFileName = "";

		private FileStream fileStream;

		/// <summary>
		/// 一時メモリ
		/// </summary>
		private byte[] buffer;

		private int bufferPos;

		public TemporaryFile() {
		}

		/// <summary>
		/// パス指定付き初期化
		/// </summary>
		/// <param name="path">一時ファイルを作成するフォルダ</param>
		public TemporaryFile( string path ) {
			temporaryPath = path;
		}

		/// <summary>
		/// ファイルを閉じて、一時ファイルを削除します
		/// </summary>
		public void Dispose() {
			if ( fileStream != null ) {
				fileStream.Dispose();
			}
			if ( temporaryFileName.Length != 0 ) {
				// Deletion is tried up to three times, one second apart, while another process may
				// still hold the file; failure after the third try is silent.
				for ( int retryCount = 0; retryCount < 3; retryCount++ ) {
					try {
						System.IO.File.Delete( temporaryFileName );
					} catch {
						// Win95 等でブラウザが動作中の場合、一時ファイルが削除できない
						// 時間をおいてから消してみる
						System.Threading.Thread.Sleep( 1000 );
						continue;
					}
					break;
				}
			}

			buffer = null;
		}

		private const int TMP_IO_BUFFER_SIZE = 0x4000;

		/// <summary>
		/// テンポラリファイルの作成とオープン
		/// </summary>
		/// <param name="isNotOpen">真なら、ファイル名だけを決めてオープンしない</param>
		public bool Create( bool isNotOpen ) {
			Dispose();
			if ( string.IsNullOrEmpty( temporaryPath ) ) {
				temporaryPath = Path.GetTempPath();
			}
			// Ensures the folder ends in a separator before it is passed to name generation.
			if ( temporaryPath[ temporaryPath.Length - 1 ] != Path.DirectorySeparatorChar ) {
				temporaryPath += Path.DirectorySeparatorChar;
			}

			bool success = false;
			for ( int i = 0; i < 10; i++ ) {
				
				// 最大１０回
				Tools.GetRandomFileName( temporaryPath, "", "tmp", ref temporaryFileName );
				// With isNotOpen the first name not already on disk is returned without creating
				// any file.
				if ( System.IO.File.Exists( temporaryFileName ) == false ) {
					if ( isNotOpen ) {
						// ファイルをオーブンしない場合
						return true;
					}
					try {
						// CreateNew fails if the name appeared after the Exists check, and that
						// failure counts as one of the ten attempts.
						fileStream = new FileStream( temporaryFileName, FileMode.CreateNew, FileAccess.ReadWrite );
						success = true;
					} catch {
						// 生成失敗時、 １０回までリトライする
						System.Threading.Thread.Sleep( 1 );
						continue;
					}
					break;
				} else {
					// 生成失敗時、 １０回までリトライする
					System.Threading.Thread.Sleep( 1 );
				}
			}
			if ( success == false ) {
				return false;
			}

			fileStream.Seek( 0, SeekOrigin.Begin );
			return true;
		}

		/// <summary>
		/// テンポラリファイルを作成、指定された配列を一括書き込み後、クローズ
		/// </summary>
		/// <param name="data">書き込みデータ</param>
		/// <param name="len">書き込み長さ</param>
		public bool Create( byte[] data, int len ) {
			if ( !Create( false ) ) {
				return false;
			}
			if ( !Write( data, len ) ) {
				return false;
			}
			// The file is closed but stays on disk until Dispose; GetFileName gives its path.
			return Close();
		}

		/// <summary>
		/// テンポラリファイルをクローズする
		/// </summary>
		public bool Close() {
			// Bytes still pending from BlockWrite are flushed before closing; without this the
			// tail of a BlockWrite sequence would not reach the file.
			if ( buffer != null && buffer.Length != 0 && bufferPos > 0 ) {
				Write( buffer, bufferPos );
				buffer = null;
				bufferPos = 0;
			}
			fileStream.Close();
			return true;
		}

		/// <summary>
		/// 現在のファイル位置
		/// </summary>
		public long Position {
			get {
				if ( fileStream == null ) {
					return -1;
				}
				return fileStream.Position;
			}
		}

		/// <summary>
		/// ファイル位置を移動する
		/// </summary>
		public long Seek( long offset, SeekOrigin origin ) {
			if ( fileStream == null ) {
				return -1;
			}
			return fileStream.Seek( offset, origin );
		}

		/// <summary>
		/// テンポラリファイルから読み込みます。
		/// </summary>
		/// <param name="data">読み込んだデータを格納するバイト型配列</param>
		/// <param name="len">テンポラリファイルから読み込むバイト数</param>
		/// <returns>成功すれば、<c>true</c> / 失敗すれば、<c>false</c></returns>
		public bool Read( byte[] data, int len ) {

			if ( fileStream == null ) {
				return false;
			}

			try {
				// The count returned by FileStream.Read is not checked, so true means no exception
				// occurred, not that len bytes were read.
				fileStream.Read( data, 0, len );
			} catch {
				return false;
			}

			return true;
		}

		public bool Write( byte[] data, int len ) {

			if ( fileStream == null ) {
				return false;
			}

			try {
				fileStream.Write( data, 0, len );
			} catch {
				return false;
			}

			return true;
		}

		public bool Write( byte[] data, int offset, int len ) {

			if ( fileStream == null ) {
				return false;
			}

			try {
				fileStream.Write( data, offset, len );
			} catch {
				return false;
			}

			return true;
		}

		public bool WriteString( string data ) {

			if ( fileStream == null ) {
				return false;
			}

			// Encoding.Default makes the bytes depend on the platform's default encoding.
			byte[] bytes = Encoding.Default.GetBytes( data );

			try {
				fileStream.Write( bytes, 0, bytes.Length );
			} catch {
				return false;
			}

			return true;
		}

		public bool BlockWriteString( string data ) {
			byte[] bytes = Encoding.Default.GetBytes( data );
			return BlockWrite( bytes, bytes.Length );
		}

		/// <summary>
		/// Bytes buffered here are not seen by Position, Seek, Read or the direct Write methods
		/// until they are flushed, so mixing those calls with BlockWrite changes the order of the
		/// bytes in the file.
		/// </summary>
		public bool BlockWrite( byte[] data, int len ) {

			if ( fileStream == null ) {
				return false;
			}

			if ( buffer == null ) {
				buffer = new byte[ TMP_IO_BUFFER_SIZE ];
				bufferPos = 0;
			}

			int pos = 0;

			// A full buffer is written at the start of the next pass, so a buffer filled exactly
			// stays pending until more data arrives or Close runs. With 16000 bytes pending and
			// len = 1000, 384 bytes fill the buffer, the next pass writes 16384 bytes, and 616
			// bytes remain buffered.
			while ( len > 0 ) {

				// バッファがいっぱいになったら書き込み
				if ( bufferPos >= TMP_IO_BUFFER_SIZE ) {
					try {
						fileStream.Write( buffer, 0, bufferPos );
					} catch {
						return false;
					}
					bufferPos = 0;
				}

				// 一時バッファコピー
				int size = Math.Min( TMP_IO_BUFFER_SIZE - bufferPos, len );
				Array.Copy( data, pos, buffer, bufferPos, size );
				bufferPos += size;
				pos += size;
				len -= size;
			}

			return true;
		}

		public string GetFileName() {
			return temporaryFileName;
		}
	}
}
