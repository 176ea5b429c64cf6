namespace JalvoRia.ExcelCreator {
	using System;
	using System.ComponentModel;

	/// <summary>
	/// デジタル署名時の外部デジタル署名機能呼出しのイベントパラメータ
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class PdfSignatureExternalOperationEventArgs : EventArgs {

		private int retryCount;
		private byte[] data;
		private int capacity;
		private bool retry;
		private bool isTimeStamp;
		/// <summary>
		/// Null until SetSignedData receives a non-null array.
		/// </summary>
		private byte[] signedData;

		private PdfSignatureExternalOperationEventArgs() {
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data">署名対象データ</param>
		/// <param name="capacity">確保された領域のサイズ</param>
		/// <param name="isTimeStamp">タイムスタンプなら、真</param>
		/// <param name="retryCount">リトライ回数</param>
		public PdfSignatureExternalOperationEventArgs( byte[] data, int capacity, bool isTimeStamp, int retryCount ) {
			this.data = data;
			this.capacity = capacity;
			this.isTimeStamp = isTimeStamp;
			this.retryCount = retryCount;
		}

		/// <summary>
		/// コピーされた data を取得します
		/// </summary>
		public byte[] Data {
			get {
				// Each call returns a fresh copy, so a handler cannot alter the bytes being
				// signed.
				byte[] buf = new byte[ data.Length ];
				Array.Copy( data, buf, data.Length );
				return buf;
			}
		}

		/// <summary>
		/// 取得可能なバイト数（内部的に確保された領域のサイズ）
		/// </summary>
		public int Capacity {
			get { return capacity; }
		}

		/// <summary>
		/// リトライすべき場合、真を返す
		/// </summary>
		public bool Retry {
			get { return retry; }
		}

		/// <summary>
		/// タイムスタンプなら、真
		/// </summary>
		public bool IsTimeStamp {
			get { return isTimeStamp; }
		}

		/// <summary>
		/// 署名済みデータ
		/// </summary>
		public byte[] SignedData {
			get { return signedData; }
		}

		/// <summary>
		/// データにコピーして格納する
		/// </summary>
		/// <param name="value">署名済みデータ</param>
		/// <param name="needForRetry">サイズ超過時にリトライを設定するなら、真</param>
		public void SetSignedData( byte[] value, bool needForRetry ) {
			// Retry is cleared on every call, even when value is null.
			retry = false;
			if ( value == null ) {
				return;
			}

			signedData = new byte[ value.Length ];
			Array.Copy( value, signedData, value.Length );
			if ( needForRetry == true ) {
				// このタイミングでサイズが大きすぎた場合は、 Retry を設定する
				retry = capacity < signedData.Length;
			}
		}

		/// <summary>
		/// リトライ回数を取得する
		/// </summary>
		public int RetryCount {
			get { return retryCount; }
		}

		/// <summary>
		/// リトライを中止する場合、真
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool Abort {
			get {
				// 上限回数
				if ( RetryCount >= 5 ) {
					return true;
				}

				// データコピーされていない場合
				int signedDataLength = int.MaxValue;
				if ( signedData != null ) {
					signedDataLength = signedData.Length;
				}

				// Aborts only when the data is too large and no retry was requested; data that
				// fits gives false.
				return ( capacity < signedDataLength ) && retry == false;
			}
		}
	}
}
