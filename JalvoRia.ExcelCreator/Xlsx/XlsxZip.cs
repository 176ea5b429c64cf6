/*
 * Holds the parts of an xlsx package as XmlsEntry objects. xmlsEntry keeps them in the order they
 * will be saved, and searchTable finds them by full path inside the zip. LoadXlsx fills both from
 * an existing file, first decrypting it when a password is given and the file starts with 0xD0
 * 0xCF. CreateXlsx fills them from XlsxInitial templates. Selected parts have their root prefix
 * rewritten, and XML, rels and vml parts get an XmlReader placed on their root. SaveXlsx writes
 * each entry back, from its temporary file if it has one and from its bytes otherwise.
 */
using System;
using System.Collections.Generic;
using JalvoRia.ExcelCreator;
using System.IO;
using JalvoRia.Compression.Libs.zlib;
using System.Xml;

namespace JalvoRia.Xlsx {

	// xlsx(zip)展開データを読み出す XML読み込み処理
	internal class XlsxZip : XlsxDisposable {
		/// <summary>
		/// Entries in the order they are written to the zip.
		/// </summary>
		internal List<XmlsEntry> xmlsEntry = new List<XmlsEntry>();
		/// <summary>
		/// The same entries keyed by fullName; Add throws on a duplicate path, so each path can
		/// appear only once.
		/// </summary>
		internal Dictionary<string, XmlsEntry> searchTable = new Dictionary<string, XmlsEntry>();
		/// <summary>
		/// Next serial number per path prefix, filled lazily by GetNextSerial.
		/// </summary>
		internal Dictionary<string, int> serialTable = new Dictionary<string, int>();

		// ファイルの情報
		private unz_global_info globalInfo;

		// IO処理用パラメータ
		private const int ZIP_IO_BUFFER_SIZE = 16 * 1024;

		/// <summary>
		/// Folder given to every TemporaryFile and copied into each new entry.
		/// </summary>
		internal string temporaryPath;
		internal StreamMode streamMode; /* Sheetを別ファイルに作成するかどうか */

		protected override void Dispose(bool disposing) {

			if (!disposed) {

				if (disposing) {

					// Each entry disposes its own temporary files before the lists are dropped.
					int count = this.xmlsEntry.Count;

					for (int i = 0; i < count; ++i) {
						this.xmlsEntry[i].Dispose();
					}

					this.xmlsEntry.Clear();
					this.xmlsEntry = null;

					this.searchTable.Clear();
					this.searchTable = null;
				}

				disposed = true;
			}
		}


		// *.xlsxファイルを展開して読み込む
		internal bool LoadXlsx(string fileName, string password) {

			// 編集できるように作成する
			this.xmlsEntry.Clear();

			// Receives the decrypted package when decryption is needed; it is disposed only after
			// the zip has been read.
			var temporaryFile = new TemporaryFile(this.temporaryPath);

			// パラメータがあったら、ファイルIOをチェックする
			if (!string.IsNullOrEmpty(password)) {
				// Only the first two bytes are read, to decide whether to decrypt; a file of two
				// bytes or fewer, or one that cannot be opened, fails the load.
				byte[] ddData = new byte[2];

				try {
					using (var reader = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {

						if (reader.Length <= 2) {
							return false;
						}

						reader.Read(ddData, 0, 2);
					}
				} catch {
					return false;
				}

				// 暗号化されたデータだったら、復号化して続行する
				if (ddData[0] == 0xD0 && ddData[1] == 0xCF) {
					var crypt = new Crypt();

					temporaryFile.Create(false);
					temporaryFile.Close();

					if (crypt.DecryptToPackage(fileName,
						temporaryFile.GetFileName(), password)) {

						fileName = temporaryFile.GetFileName();
						temporaryFile.Close();
					} else {
						temporaryFile.Dispose();
						return false;
					}
				}

			}


			// unzに渡す
			var zipf = new UnZip();

			if (!zipf.unzOpen(fileName)) {
				temporaryFile.Dispose();
				return false;
			}

			// A failed global-info read is not fatal: the struct is reset and the entries are
			// still walked.
			if (zipf.unzGetGlobalInfo(ref this.globalInfo) != UnZip.UNZ_OK) {
				globalInfo = new unz_global_info();
			}

			int count = 0;

			do {
				string fileNameInZip = "";
				string strExtra = "";
				var fileInfo = new unz_file_info(); // 展開するごとに作り直す必要がある

				// A failed info read ends the walk early; what was loaded so far is kept and the
				// method still returns true.
				if (zipf.unzGetCurrentFileInfo(ref fileInfo,
					ref fileNameInZip, 512,
					null, 0, ref strExtra, 0) != UnZip.UNZ_OK) {
					break;
				}

				++count;

				var item = new XmlsEntry();
				item.fullName = fileNameInZip;
				item.fileInfo = fileInfo;
				item.xlsxXml.namespaceURI = null;
				item.fileDataSize = fileInfo.uncompressed_size;

				// Entries with zero uncompressed size are kept in neither table.
				if (item.fileDataSize > 0) {
					item.fileData = new byte[item.fileDataSize];
					int slashno = 0;

					for (int i = 0; i < fileNameInZip.Length; ++i) {

						if (fileNameInZip[i] == '/') {
							slashno = i + 1;
						}
					}

					item.fileName = fileNameInZip.Substring(slashno);
					if (string.IsNullOrEmpty(item.fileName)) {
						continue;
					}

					// An entry whose bytes cannot be fully extracted is left out.
					if (!ExportToMemory(zipf, item.fileData, item.fileDataSize)) {
						continue;
					}

					// strictかどうかを調べて、xlsに影響を与えそうだったら、
					// データを改変する

					XmlConversionForExcel(item);

					// xml情報があったら取得する
					int len = fileNameInZip.Length;

					// The last five characters hold ".rels", or one leading character plus ".xml"
					// or ".vml"; names shorter than five characters get a null tail.
					var tailstr = len >= 5 ? fileNameInZip.Substring(len - 5) : null;

					if (tailstr != null
						&& (string.Compare(tailstr, 1, ".xml", 0, 4) == 0
						|| string.Compare(tailstr, 0, ".rels", 0, 5) == 0)
						||
						string.Compare(tailstr, 1, ".vml", 0, 4) == 0) {
						// vmlDrawingはCid対策
						if (string.Compare(item.fileName, 0, "vmlDrawing", 0, 10) == 0
							&& item.fileName.EndsWith(".vml")
							&& fileNameInZip.StartsWith("xl/drawings/")) {
							// A utf-16 declaration at the very start is removed because the bytes
							// go to XmlReader as UTF-8. A bare <br> is escaped because it is not
							// well-formed XML. SaveXlsx turns it back before writing.
							var sb = new System.Text.StringBuilder(
								System.Text.Encoding.UTF8.GetString(item.fileData));
							sb.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>",
								"",
								0,
								"<?xml version=\"1.0\" encoding=\"utf-16\"?>".Length);
							sb.Replace("<br>", "&lt;br&gt;");
							item.fileData = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
							item.fileDataSize = (uint)item.fileData.Length;
						}

						var settings = new XmlReaderSettings();
						settings.IgnoreComments = true;
						settings.IgnoreProcessingInstructions = true;

						// The MemoryStream wraps fileData itself, so the reader keeps working
						// after fileData is set to null below.
						item.xlsxXml.reader = XmlReader.Create(new MemoryStream(item.fileData), settings);
						item.xlsxXml.Attach();
						// Attach leaves the reader on the root element, so this records the root's
						// namespace.
						item.xlsxXml.namespaceURI = item.xlsxXml.reader.NamespaceURI;

						// In StreamFiles mode each worksheet part gets an empty temporary
						// searchStream, and its bytes are released; from then on the sheet is read
						// only through the reader.
						if (this.streamMode == StreamMode.StreamFiles
							&& string.Compare(item.fileName, 0, "sheet", 0, 5) == 0
							&& item.fileName.EndsWith(".xml")
							&& fileNameInZip.StartsWith("xl/worksheets/")) {

							int bodyLength2 = item.fileName.Length;

							// ファイルのみを識別する（ちゃんと終わっていない場合はそのまま）
							if (string.Compare(item.fileName, bodyLength2 - 4, ".xml", 0, 4) == 0) {

								item.searchStream = new TemporaryFile(this.temporaryPath);
								item.searchStream.Create(false);
								item.streamMode = this.streamMode;
							}

							// 以後、別ストリームを使用するので、メモリは開放する
							item.fileData = null;
							item.fileDataSize = 0;
						}

						// sharedStrings.xml と calcChain.xml は再構築する
						if (string.Compare(item.fileName, "sharedStrings.xml") == 0
							|| string.Compare(item.fileName, "calcChain.xml") == 0) {
							// The bytes are dropped, but the reader stays open over the original
							// data.
							item.fileData = null;
							item.fileDataSize = 0;
						}
					}

					item.temporaryPath = this.temporaryPath;

					// Both tables hold the same object.
					this.xmlsEntry.Add(item);
					this.searchTable.Add(item.fullName, item);
				}
			} while (zipf.unzGoToNextFile() != -100);



			zipf.unzClose();
			zipf = null;
			// The temporary file, which may hold the decrypted package, is disposed only after the
			// zip handle is closed.
			temporaryFile.Dispose();

			return true;
		}

		internal bool SaveXlsx(string fileName) {

			var zi = new Zip();

			if (!zi.zipOpen(fileName, 0/* APPEND_STATUS_CREATE */) /* ZipFileの作成 */ ) {
				return false;
			}

			// Entries are written in list order, so parts appear in the zip in the order they were
			// loaded or appended.
			int count = this.xmlsEntry.Count;

			for (int i = 0; i < count; ++i) {

				// A part whose XML was written to xlsxXml.temporaryFile is streamed from that
				// file; all others come from memory.
				if (this.xmlsEntry[i].xlsxXml.temporaryFile != null) {

					// compression_method comes from the loaded entry, or is 8 from the XmlsEntry
					// constructor for new ones; Z_NO_COMPRESSION writes the part uncompressed, and
					// any other method deflates at level 1.
					if (!ZipAppendFromFile(zi, (int)this.xmlsEntry[i].fileInfo.compression_method,
						this.xmlsEntry[i].fullName, this.xmlsEntry[i].xlsxXml.temporaryFile.GetFileName()) ) {
						// On any failure the zip is closed before false is returned.
						zi.zipClose(null);
						return false;
					}
				} else {

					// vmlDrawingはCid対策のまま出力する
					if (string.Compare(this.xmlsEntry[i].fileName, 0, "vmlDrawing", 0, 10) == 0
						&& this.xmlsEntry[i].fileName.EndsWith(".vml")
						&& this.xmlsEntry[i].fullName.StartsWith("xl/drawings/")) {

						var sb = new System.Text.StringBuilder(
							System.Text.Encoding.UTF8.GetString(this.xmlsEntry[i].fileData));
						// Undoes the escaping done in LoadXlsx; this rewrites the entry's own
						// bytes, not a copy.
						sb.Replace("&lt;br&gt;", "<br>");
						this.xmlsEntry[i].fileData = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
						this.xmlsEntry[i].fileDataSize = (uint)this.xmlsEntry[i].fileData.Length;
					}

					if (!ZipAppendFromMemory(zi, (int)this.xmlsEntry[i].fileInfo.compression_method,
						this.xmlsEntry[i].fullName, this.xmlsEntry[i].fileData, this.xmlsEntry[i].fileDataSize)) {
						zi.zipClose(null);
						return false;
					}
				}
			}

			// zipClose must succeed for the save to count as done.
			if (zi.zipClose( /* globalcomment */ null) /* ZipFileの終了 */ != 0/* ZIP_OK */ ) {
				return false;
			}

			zi = null;

			return true;
		}

		// strictデータ、または、ExcelXPより古いデータの場合、
		// ExcelXPで受け入れられる形式に書き替える
		internal void XmlConversionForExcel(XmlsEntry entry) {

			var fullName = entry.fullName;

			// sheet*.xml
			if (string.Compare(entry.fileName, 0, "sheet", 0, 5) == 0
					&& entry.fileName.EndsWith(".xml")
					&& fullName.StartsWith("xl/worksheets/")) {

				// All worksheet parts map to one switch key, e.g. xl/worksheets/sheet2.xml becomes
				// xl/worksheets/sheet.
				fullName = "xl/worksheets/sheet";
			}

			byte[] replaceData = null;

			switch (fullName) {

				case "docProps/core.xml":
					// core.xml gets the cp prefix on its root namespace; the other listed parts
					// get no prefix, which makes that namespace the default one.
					replaceData = ReplaceXMLRootPrefix(entry.fileData, "cp");
					break;
				case "docProps/app.xml":
				case "xl/calcChain.xml":
				case "xl/styles.xml":
				case "xl/workbook.xml":
				case "xl/sharedStrings.xml":
				case "xl/worksheets/sheet":
					replaceData = ReplaceXMLRootPrefix(entry.fileData, "");
					break;
			}

			// A null result means no rewrite was needed or the rewrite failed, so the bytes stay
			// as loaded.
			if (replaceData != null) {
				entry.fileData = replaceData;
				entry.fileDataSize = (uint)replaceData.Length;
			}
		}

		// Prifixを違うものにして出力する
		// replacement が""の時、プレフィックスなしで出力する
		internal byte[] ReplaceXMLRootPrefix(byte[] input, string replacement) {
			if (replacement == null) {
				// A null replacement counts as empty, meaning no prefix.
				replacement = "";
			}

			bool notConversion = false;
			byte[] output = null;

			try {

				using (var memoryStream = new MemoryStream()) {
					var settings = new XmlWriterSettings();
					// UTF-8 without a byte order mark.
					settings.Encoding = new System.Text.UTF8Encoding(false);

					using (XmlWriter writer = XmlWriter.Create(memoryStream, settings)) {

						using (MemoryStream reader2 = new MemoryStream(input)) {
							var settings2 = new XmlReaderSettings();
							settings2.IgnoreComments = true;
							settings2.IgnoreProcessingInstructions = true;

							using (XmlReader reader = XmlReader.Create(reader2, settings2)) {
								// find stays true only until the first element, whose namespace
								// becomes the one to rewrite.
								bool find = true;
								string notUseNameSpace = "";
								string readName = "";

								while (reader.Read()) {

									// XmlNodeType は XmlNodeType.Element, XmlNodeType.Text, XmlNodeType.Attribute
									// XmlNodeType.EndElement, XmlNodeType.Comment, XmlNodeType.XmlDeclaration等がある
									var nodeType = reader.NodeType;

									switch (nodeType) {
										case XmlNodeType.XmlDeclaration:
											// Any declaration is written back with
											// standalone="yes".
											writer.WriteStartDocument(true);
											break;
										case XmlNodeType.Element: {
											readName = reader.Name;
											var prefix = reader.Prefix;
											var localName = reader.LocalName;
											var uri = reader.NamespaceURI;

											if (find) {

												// cp:xxxなど、始めの名前空間が無い状態を変換をやめる
												if (prefix == replacement) {
													notConversion = true;
													// This break only leaves the switch; the
													// notConversion check after it ends the read loop.
													break;
												}

												notUseNameSpace = uri;
												find = false;
											}

											bool isEmptyElement = reader.IsEmptyElement;

											int count = reader.AttributeCount;

											// 属性を取得する
											string[][] atr = new string[count][];

											for (int i = 0; i < count; ++i) {
												reader.MoveToAttribute(i);

												atr[i] = new string[]
													{reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value};
											}

											// 名前の書き替え
											if (uri == notUseNameSpace) {
												// strictの置き換えと、不要タグの除去
												writer.WriteStartElement(replacement, localName, uri);
											} else {
												writer.WriteStartElement(prefix, localName, uri);
											}

											// 属性の書き替え
											foreach (var item in atr) {
												// Only prefixed declarations of the root namespace
												// match here. With an empty replacement,
												// xmlns:x="uri" becomes xmlns="uri"; otherwise it
												// becomes xmlns:replacement. A default declaration
												// has an empty prefix and is copied unchanged.
												if (item[0] == "xmlns"
													&& item[3] == notUseNameSpace) {
													// strictの置き換えと、不要タグの除去
													if (string.IsNullOrEmpty(replacement)) {
														writer.WriteAttributeString(item[0], item[3]);
													} else {

														writer.WriteAttributeString(
															item[0], replacement, item[2], item[3]);
													}
													continue;
												}

												writer.WriteAttributeString(item[0], item[1], item[2], item[3]);
											}

											// 空タグは終了タグも書く
											if (isEmptyElement) {
												// XmlReader reports no EndElement for an empty tag,
												// so the element is closed here.
												writer.WriteEndElement();
												readName = "";
											}
										}
										break;
										case XmlNodeType.EndElement:
											writer.WriteEndElement();
											readName = "";
											break;
										case XmlNodeType.Text: {

											// 終端タグの内容は読み飛ばして書き込まない
											if (readName != "") {
												var text = reader.Value;
												writer.WriteString(text);
											}
										}
										break;
									}

									// 名前空間が置き換わらないデータだったら、処理をやめる
									if (notConversion) {
										break;
									}
								}
							}
						}
					}

					if (!notConversion) {
						// The writer's using block has ended, so its output is flushed before the
						// bytes are taken.
						output = memoryStream.ToArray();
					}
				}
			} catch (Exception) {
				// 何もしない
			}

			// Any read or write error is caught above and leaves output null, so the caller keeps
			// its data unchanged.
			return output;
		}

		internal bool CreateXlsx() {
			// Passes 2007 as the version value.
			return this.CreateXlsx(2007);
		}

		// 新規作成用な*.xlsxファイルを作成する
		internal bool CreateXlsx(int version) {
			// These calls set the order in which SaveXlsx writes the parts. Parts added with true
			// keep their bytes; the others keep only a reader over the template.
			AppendXmlsEntry("[Content_Types].xml",
				null, XlsxInitial.Content_Types);

			AppendXmlsEntry("_rels/.rels",
				null, XlsxInitial.RootRelationships((xlsxVersion)version), true);

			AppendXmlsEntry("docProps/app.xml",
				null, XlsxInitial.app((xlsxVersion)version), true);

			AppendXmlsEntry("docProps/core.xml",
				null, XlsxInitial.core, true);

			AppendXmlsEntry("xl/styles.xml",
				null, XlsxInitial.styles((xlsxVersion)version));

			AppendXmlsEntry("xl/workbook.xml",
				null, XlsxInitial.workbook((xlsxVersion)version));

			AppendXmlsEntry("xl/_rels/workbook.xml.rels",
				null, XlsxInitial.Relationships);

			AppendXmlsEntry("xl/theme/theme1.xml",
				null, XlsxInitial.theme((xlsxVersion)version), true);

			return true;
		}

		#region Zip File IO処理関連

		// ファイルリストの追加（文字列）
		internal XmlsEntry AppendXmlsEntry(string name, string namespaceURI, string docData) {
			// Drops the bytes once the reader is open.
			return AppendXmlsEntry(name, namespaceURI, docData, false);
		}

		// ファイルリストの追加（文字列）
		internal XmlsEntry AppendXmlsEntry(string name, string namespaceURI, string docData, bool setData) {
			var item = new XmlsEntry();
			item.fullName = name;

			int slashno = 0;

			for (int i = 0; i < name.Length; ++i) {

				if (name[i] == '/') {
					slashno = i + 1;
				}
			}

			item.fileName = name.Substring(slashno);

			// Overwritten below by the root element's namespace once the reader is attached.
			item.xlsxXml.namespaceURI = namespaceURI;

			// The template text is stored as UTF-8 bytes, and the reader wraps that array.
			item.fileData = System.Text.Encoding.UTF8.GetBytes(docData);
			item.fileDataSize = (uint)item.fileData.Length;

			var settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;

			item.xlsxXml.reader = XmlReader.Create(new MemoryStream(item.fileData), settings);
			item.xlsxXml.Attach();
			item.xlsxXml.namespaceURI = item.xlsxXml.reader.NamespaceURI;

			// Unlike LoadXlsx, this test ignores the folder, so any part whose file name starts
			// with sheet and ends with .xml gets a searchStream.
			if (this.streamMode == StreamMode.StreamFiles
				&& string.Compare(item.fileName, 0, "sheet", 0, 5) == 0
				&& item.fileName.EndsWith(".xml")) {

				item.searchStream = new TemporaryFile(this.temporaryPath);
				item.searchStream.Create(false);
				item.streamMode = this.streamMode;
			}

			// Without setData, only the reader, which holds its own stream over the bytes, keeps
			// the content.
			if (!setData) {
				item.fileData = null;
				item.fileDataSize = 0;
			}
			item.temporaryPath = this.temporaryPath;

			this.xmlsEntry.Add(item);
			this.searchTable.Add(item.fullName, item);

			return item;
		}

		// ファイルリストの追加（バイナリ）
		internal XmlsEntry AppendBinaryEntry(string name, byte[] data, uint size) {
			var item = new XmlsEntry();
			item.fullName = name;

			int slashno = 0;

			for (int i = 0; i < name.Length; ++i) {

				if (name[i] == '/') {
					slashno = i + 1;
				}
			}

			item.fileName = name.Substring(slashno);
			item.fileDataSize = (uint)size;
			item.fileData = new byte[item.fileDataSize];

			// Copies exactly size bytes, so data must hold at least that many; binary parts get no
			// reader.
			Array.Copy(data, item.fileData, item.fileDataSize);

			item.temporaryPath = this.temporaryPath;

			this.xmlsEntry.Add(item);
			this.searchTable.Add(item.fullName, item);

			return item;
		}

		// 既存のエントリをコピーして、新しいエントリを作成する
		internal XmlsEntry CopyEntry(string name, XmlsEntry sourceXmlsEntry) {

			// ファイル名がxmlでなければ、バイナリコピー
			if (sourceXmlsEntry.fileData != null &&
				!sourceXmlsEntry.fileName.EndsWith(".xml") &&
				!sourceXmlsEntry.fileName.EndsWith(".vml")) {
				return AppendBinaryEntry(name, sourceXmlsEntry.fileData, sourceXmlsEntry.fileDataSize);
			}


			var item = new XmlsEntry();
			item.fullName = name;

			int slashno = 0;

			for (int i = 0; i < name.Length; ++i) {

				if (name[i] == '/') {
					slashno = i + 1;
				}
			}

			item.fileName = name.Substring(slashno);
			item.xlsxXml.namespaceURI = sourceXmlsEntry.xlsxXml.namespaceURI;
			item.xlsxXml.isStrict = sourceXmlsEntry.xlsxXml.isStrict;

			// A source without bytes yields an entry with no data and no reader, carrying only the
			// namespace and strict flag.
			if (sourceXmlsEntry.fileData != null) {
				item.fileDataSize = sourceXmlsEntry.fileDataSize;
				item.fileData = new byte[item.fileDataSize];

				Array.Copy(sourceXmlsEntry.fileData, item.fileData, item.fileDataSize);

				var settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.IgnoreProcessingInstructions = true;

				item.xlsxXml.reader = XmlReader.Create(new MemoryStream(item.fileData), settings);
				item.xlsxXml.Attach();
				item.xlsxXml.namespaceURI = item.xlsxXml.reader.NamespaceURI;

				if (this.streamMode == StreamMode.StreamFiles
					&& string.Compare(item.fileName, 0, "sheet", 0, 5) == 0
					&& item.fileName.EndsWith(".xml")) {

					item.searchStream = new TemporaryFile(this.temporaryPath);
					item.searchStream.Create(false);
					item.streamMode = this.streamMode;
				}

			}

			item.temporaryPath = this.temporaryPath;

			this.xmlsEntry.Add(item);
			this.searchTable.Add(item.fullName, item);

			return item;
		}

		// エントリを探す
		internal XmlsEntry Search(string prefix, string name) {
			// A null prefix counts as empty, e.g. ("xl/", "workbook.xml") looks up
			// xl/workbook.xml; a missing key returns null.
			var searchStr = string.Format("{0}{1}", prefix != null ? prefix : "", name);

			if (this.searchTable.ContainsKey(searchStr) == false) {
				return null;
			}

			return this.searchTable[searchStr];
		}

		internal int GetNextSerial(string filePath) {
			// Tableに登録されているかどうか
			if (this.serialTable.ContainsKey(filePath)) {
				// After the first call the cached value is only incremented; the entries are not
				// scanned again.
				return ++this.serialTable[filePath];
			}

			// Tableに登録されていない時、ファイルすべてから調べて新しい番号を登録
			int serial = 0;
			int entryNo = this.xmlsEntry.Count;
			int filePathLen = filePath.Length;

			for (int i = 0; i < entryNo; ++i) {
				var entry = this.xmlsEntry[i];

				// name length = 0 は[Content_Types].xml
				if (entry.fullName.Length == 0
					|| string.Compare(entry.fullName, 0, filePath, 0, filePathLen, false) == 0) {
					// Keeps the largest number Tools.wtoi reads after the prefix; e.g. numbers 1
					// and 3 give 4, which is returned and cached, and the next call gives 5.
					var no = Tools.wtoi(entry.fullName.Substring(filePathLen));

					if (no > serial) {
						serial = no;
					}
				}
			}

			this.serialTable.Add(filePath, serial + 1);

			return serial + 1;
		}

		// 削除
		internal bool Remove(XmlsEntry removeXmlsEntry) {

			// Membership is checked by object, and the entry is disposed once it is out of both
			// tables.
			if (!this.searchTable.ContainsValue(removeXmlsEntry)) {
				return false;
			}

			this.searchTable.Remove(removeXmlsEntry.fullName);
			this.xmlsEntry.Remove(removeXmlsEntry);
			removeXmlsEntry.Dispose();

			return true;
		}

		private bool ExportToMemory(UnZip unZip, byte[] data, uint fileSize) {

			if (unZip.unzOpenCurrentFile() != UnZip.UNZ_OK) {
				return false;
			}

			// Success means exactly fileSize bytes were read; the current file is closed either
			// way.
			var size_buf = unZip.unzReadCurrentFile(ref data, fileSize);

			unZip.unzCloseCurrentFile();

			return size_buf == fileSize;
		}

		private bool SetTimeStamp(string fileName, ref uint dt) {

			var fileinfo = new FileInfo(fileName);

			if (!fileinfo.Exists) {
				return false;
			}

			// The file's creation time is packed as a DOS date in the high 16 bits and a DOS time
			// in the low 16 bits.
			var t = fileinfo.CreationTime;

			ushort dtDate = 0;
			dtDate |= (ushort)(t.Day & 0x1f);
			dtDate |= (ushort)((t.Month & 0xf) << 5);
			dtDate |= (ushort)(((t.Year - 1980) & 0x7f) << 9);

			ushort dtTime = 0;

			// DOS time stores seconds in two-second units, and odd seconds round up; e.g. 14:30:45
			// packs as 23 | 30<<5 | 14<<11 = 29655.
			if (t.Second % 2 == 0) {
				dtTime |= (ushort)((t.Second / 2) & 0x1f);
			} else {
				dtTime |= (ushort)(((t.Second / 2) + 1) & 0x1f);
			}

			dtTime |= (ushort)((t.Minute & 0x3f) << 5);
			dtTime |= (ushort)((t.Hour & 0x1f) << 11);

			dt = (uint)(((uint)(ushort)dtDate << 16) | (ushort)dtTime);
			return true;
		}

		// Zipファイルにファイルを追加する（ファイルから）
		private bool ZipAppendFromFile(Zip zip, int method, string zipFileName, string fileName) {
			// A source entry stored without compression stays stored; any other method is written
			// as deflate at level 1.
			int level = method == UnZip.Z_NO_COMPRESSION ? 0 : 1;

			var zipFileInfo = new zip_fileinfo();

			// A missing file fails here, before any zip entry is opened.
			if (!SetTimeStamp(fileName, ref zipFileInfo.dosDate)) {
				return false;
			}

			int err = 0;

			using (var fin = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {

				if (fin == null) {
					return false;
				}

				int opt_compress_level = level;

				// インデックスの作成
				if (zip.zipOpenNewFileInZip(zipFileName,
					zipFileInfo, null, 0, null, 0, null,
					(opt_compress_level != 0) ? UnZip.Z_DEFLATED : 0,
					opt_compress_level) != UnZip.ZIP_OK) {
					fin.Close();
					return false;
				}

				byte[] buf = new byte[ZIP_IO_BUFFER_SIZE];
				uint size_read;

				for (; ; ) {
					// Copies the file in 16 KB chunks until Read returns 0.
					size_read = (uint)fin.Read(buf, 0, ZIP_IO_BUFFER_SIZE);

					if (size_read <= 0) {
						break;
					}

					// 圧縮しながら出力する
					if (zip.zipWriteInFileInZip(buf, (uint)size_read) < 0) {
						// なんかエラー
						err = -1;
						break;
					}

				}
			}

			// The entry is closed even after a write error, and that error is reported only
			// afterwards.
			if (zip.zipCloseFileInZip() != UnZip.ZIP_OK) {
				return false;
			}

			if (err != 0) {
				return false;
			}

			return true;
		}

		// Zipファイルにファイルを追加する（メモリ上から）
		private bool ZipAppendFromMemory(Zip zip, int method, string zipFileName, byte[] data, uint fileSize) {

			var zipFileInfo = new zip_fileinfo();
			// A part in memory has no file to take a time from, so only the day of month is set on
			// the timestamp.
			zipFileInfo.tmz_date.tm_mday = 1;

			int level = method == UnZip.Z_NO_COMPRESSION ? 0 : 1;

			int opt_compress_level = level;

			// インデックスの作成
			if (zip.zipOpenNewFileInZip(zipFileName,
				zipFileInfo, null, 0, null, 0, null,
				(opt_compress_level != 0) ? UnZip.Z_DEFLATED : 0,
				opt_compress_level) != UnZip.ZIP_OK) {
				return false;
			}

			int err = 0;

			// 圧縮しながら出力する
			if (zip.zipWriteInFileInZip(data, fileSize) < 0) {
				err = -1;
			}

			if (zip.zipCloseFileInZip() != UnZip.ZIP_OK) {
				return false;
			}

			if (err != 0) {
				return false;
			}

			return true;
		}

		#endregion
	}
}
