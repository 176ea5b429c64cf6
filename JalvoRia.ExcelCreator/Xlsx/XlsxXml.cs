/*
 * Holds the XML reader, writer, root namespace and strict flag for one package part.
 */
using JalvoRia.ExcelCreator;
using System.Xml;

namespace JalvoRia.Xlsx {
	// ZipEntryごとに持つXML情報
	internal class XlsxXml {
		internal TemporaryFile temporaryFile = null; /* rowを最初のvalの行数で分割出力するため、valデータを一時退避する */

		internal XmlReader reader = null; /* XML読み込み用に使用している */
		internal XmlWriter writer = null; /* XMLデータ作成用に使用している */
		internal string namespaceURI = null; /* xmlns:ns="" の内容(XML文を出力するとき頭に付ける) (strictモードでは ...:strict となる) */
		internal bool isStrict = false;

		// 最初のNodeに移動
		internal void Attach() {
			if (this.reader == null) {
				return;
			}

			// Stops on the first element, so reader.NamespaceURI then gives the root's namespace.
			while (this.reader.Read()) {

				if (this.reader.NodeType == XmlNodeType.Element) {
					break;
				}
			}
		}

		// 内容をそっくり引き継いだクラスを作成する
		internal void CopyTo(ref XlsxXml s) {
			// The temporary file object is shared, not duplicated; the reader and writer are not
			// carried over.
			s.temporaryFile = this.temporaryFile;
			s.namespaceURI = this.namespaceURI;
			s.isStrict = isStrict;
		}
	}
}
