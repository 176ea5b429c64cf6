namespace JalvoRia.Xlsx
{
	using System.Xml;
	using JalvoRia.Drawing;
	using JalvoRia.Charting;
	using JalvoRia.Charting.Properties;

	//'==============================================================================
	// チャートの色スタイル定義を保持するクラス
	//'==============================================================================

	/// <summary>
	/// チャートの色スタイル定義を保持するクラス
	/// </summary>
	internal class XlsxChartColorStyle : XlsxDisposable
	{
		// リソース開放処理
		#region リソース開放処理

		/// <summary>
		/// アンマネージリソースの開放とマネージリソースの開放
		/// </summary>
		/// <param name="disposing">マネージリソースを開放する場合はtrue</param>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// Only the reference is dropped; the entry objects are not touched.
					this.colorStyle = null;
				}

				this.disposed = true;
			}
		}

		#endregion

		// メンバ変数
		#region メンバ変数

		internal CT_CHART_colorStyle colorStyle;						// 色スタイル定義
		internal XlsxBookData xlsxBookData;								// ブックのデータ (ブック単位で保持しているデータ)

		internal XmlsEntry xmlsEntry;									// 色スタイルのエントリ
		internal XmlsEntry relsXmlsEntry;								// リレーション定義のエントリ

		internal uint validEntryFlags;									// リレーション定義で取得したエントリの型

		#endregion

		// コンストラクタ
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XlsxChartColorStyle()
			: base()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="reader">色スタイル情報を保持しているXmlReader</param>
		public XlsxChartColorStyle(XmlReader reader)
			: base()
		{
			this.GetElementData(reader);
		}

		#endregion

		// パブリックメソッド
		#region パブリックメソッド

		/// <summary>
		/// 色スタイル情報を読み取る
		/// </summary>
		/// <param name="reader">色スタイル情報を保持しているReader</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool GetElementData(XmlReader reader)
		{
			// Replaces any color style already held; the reader is consumed by the constructor.
			this.colorStyle = new CT_CHART_colorStyle(reader, null);

			return true;
		}

		/// <summary>
		/// 色スタイルの情報を保存する
		/// </summary>
		/// <param name="entry">色スタイルのエントリ</param>
		/// <param name="xml">色スタイルファイルのXmlReaderを保持しているXlsxXml</param>
		/// <param name="namespaceURI">色スタイルの名前空間</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
		{
			//-------------------------------------------
			// 色スタイルの情報を保存する
			//-------------------------------------------
			if (this.colorStyle != null)
			{
				this.colorStyle.SetElementData(entry, xml, namespaceURI);
			}

			// Returns true once the save step has completed.
			return true;
		}

		#endregion
	}
}
