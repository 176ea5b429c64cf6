/*
 * Holds the package content-type table in two ordered lists, defaults by extension and overrides
 * by part name, and compares all names case-insensitively. GetElementData replaces both lists from
 * existing XML, and the Create and Remove methods edit them. SetElementData drops overrides whose
 * part is no longer in the zip, adds missing defaults from knownDefaults, and serializes the
 * result into the given entry. GetElementData clears both lists, so edits must come after reading.
 * SetElementData also changes the lists it writes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// [Content_Types].xml の内容
    /// </summary>
    internal class XlsxContentTypes
    {
        /// <summary>
        /// Every written element uses this namespace as the default namespace, so the output
        /// carries no prefixes.
        /// </summary>
        private const string NsContentTypes = "http://schemas.openxmlformats.org/package/2006/content-types";

        /// <summary>
        /// 拡張子ごとの既定（拡張子, ContentType）
        /// </summary>
        private List<KeyValuePair<string, string>> defaults = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// パーツごとの指定（PartName, ContentType）
        /// </summary>
        private List<KeyValuePair<string, string>> overrides = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// 書き出す既定の ContentType（パッケージ内にその拡張子のパーツがあれば追加する）
        /// </summary>
        private static readonly string[][] knownDefaults =
        {
            new[] { "rels", "application/vnd.openxmlformats-package.relationships+xml" },
            new[] { "xml", "application/xml" },
            new[] { "png", "image/png" },
            new[] { "jpeg", "image/jpeg" },
            new[] { "jpg", "image/jpeg" },
            new[] { "gif", "image/gif" },
            new[] { "bmp", "image/bmp" },
            new[] { "tif", "image/tiff" },
            new[] { "tiff", "image/tiff" },
            new[] { "emf", "image/x-emf" },
            new[] { "wmf", "image/x-wmf" },
            new[] { "vml", "application/vnd.openxmlformats-officedocument.vmlDrawing" },
            new[] { "bin", "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings" },
        };

        /// <summary>
        /// 読み込み（リーダーはルート要素の位置）
        /// </summary>
        internal void GetElementData(XmlReader reader)
        {
            // Both lists are cleared first, so a null reader or a second call leaves only what
            // this call reads.
            this.defaults.Clear();
            this.overrides.Clear();

            if (reader == null)
            {
                return;
            }

            // The do-while handles the root element the reader is already on before moving. It
            // then runs to the end of the input and matches Default and Override by local name
            // only.
            do
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (reader.LocalName == "Default")
                {
                    CreateDefault(reader.GetAttribute("Extension"), reader.GetAttribute("ContentType"));
                }
                else if (reader.LocalName == "Override")
                {
                    CreateOverride(reader.GetAttribute("PartName"), reader.GetAttribute("ContentType"));
                }
            } while (reader.Read());
        }

        /// <summary>
        /// Office 文書の ContentType でパーツを登録する（tail は ".drawingml.chart+xml" など）
        /// </summary>
        internal void CreateOverrideOfficedocument(string partName, string tail)
        {
            // Chart color and chart style parts use the ms-office prefix. For example,
            // .chartstyle+xml gives application/vnd.ms-office.chartstyle+xml, while
            // .drawingml.chart+xml gives
            // application/vnd.openxmlformats-officedocument.drawingml.chart+xml.
            string type = (tail.StartsWith(".chartcolorstyle") || tail.StartsWith(".chartstyle"))
                ? "application/vnd.ms-office" + tail
                : "application/vnd.openxmlformats-officedocument" + tail;
            CreateOverride(partName, type);
        }

        internal void CreateOverride(string partName, string contentType)
        {
            // An empty name or a null type is ignored rather than stored.
            if (string.IsNullOrEmpty(partName) || contentType == null)
            {
                return;
            }
            // Keys are kept rooted, so xl/styles.xml is stored as /xl/styles.xml.
            if (!partName.StartsWith("/"))
            {
                partName = "/" + partName;
            }

            for (int i = 0; i < this.overrides.Count; ++i)
            {
                // A match that differs only in case updates the type but keeps the stored name's
                // casing, so each part has exactly one entry.
                if (string.Compare(this.overrides[i].Key, partName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.overrides[i] = new KeyValuePair<string, string>(this.overrides[i].Key, contentType);
                    return;
                }
            }
            this.overrides.Add(new KeyValuePair<string, string>(partName, contentType));
        }

        internal void RemoveOverride(string partName)
        {
            if (partName == null)
            {
                return;
            }
            // The name is normalized the same way as in CreateOverride, so both spellings remove
            // the same entry.
            if (!partName.StartsWith("/"))
            {
                partName = "/" + partName;
            }
            this.overrides.RemoveAll(o => string.Compare(o.Key, partName, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

        internal void CreateDefault(string extension, string contentType)
        {
            if (string.IsNullOrEmpty(extension) || contentType == null)
            {
                return;
            }
            // Unlike CreateOverride, the first registration of an extension wins and later types
            // for it are dropped.
            foreach (var d in this.defaults)
            {
                if (string.Compare(d.Key, extension, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return;
                }
            }
            this.defaults.Add(new KeyValuePair<string, string>(extension, contentType));
        }

        private bool HasDefault(string extension)
        {
            foreach (var d in this.defaults)
            {
                if (string.Compare(d.Key, extension, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 書き出し（パッケージに無いパーツの指定は除き、足りない拡張子の既定を加える）
        /// </summary>
        internal void SetElementData(XmlsEntry entry, XlsxZip zip)
        {
            // 削除されたパーツの指定を除く（名前は大文字小文字を区別せず、%xx を戻して比べる）
            var names = new HashSet<string>();
            foreach (var item in zip.xmlsEntry)
            {
                // Zip entry names have no leading slash, so one is added before comparing them
                // with part names.
                names.Add("/" + item.fullName.ToLowerInvariant());
            }
            // An override survives if its name, either percent-decoded or as stored, matches an
            // entry. For example, /xl/media/a%20b.png is kept for the entry xl/media/a b.png.
            this.overrides.RemoveAll(o => !names.Contains(System.Uri.UnescapeDataString(o.Key).ToLowerInvariant())
                && !names.Contains(o.Key.ToLowerInvariant()));

            foreach (var item in zip.xmlsEntry)
            {
                // The content types part itself gets no default.
                if (item.fullName == entry.fullName)
                {
                    continue;
                }
                // A name without a dot has no extension and is skipped, as is a name whose last
                // dot sits in a folder name, as in a.b/c.
                int dot = item.fullName.LastIndexOf('.');
                if (dot < 0 || item.fullName.LastIndexOf('/') > dot)
                {
                    continue;
                }
                string ext = item.fullName.Substring(dot + 1);
                // Parts already covered by a default or by their own override need nothing more.
                // The override lookup uses the undecoded name.
                if (HasDefault(ext) || HasOverride("/" + item.fullName))
                {
                    continue;
                }
                // Only extensions listed in knownDefaults are added, and they keep the casing of
                // the entry name. An unknown extension without an override stays unlisted.
                foreach (var known in knownDefaults)
                {
                    if (string.Compare(known[0], ext, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this.defaults.Add(new KeyValuePair<string, string>(ext, known[1]));
                        break;
                    }
                }
            }

            var settings = new XmlWriterSettings();
            // The XML is written as UTF-8 without a byte order mark, and WriteStartDocument(true)
            // adds standalone yes.
            settings.Encoding = new UTF8Encoding(false);

            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("Types", NsContentTypes);
                    // All Default elements are written before any Override, and each list keeps
                    // its stored order.
                    foreach (var d in this.defaults)
                    {
                        writer.WriteStartElement("Default", NsContentTypes);
                        writer.WriteAttributeString("Extension", d.Key);
                        writer.WriteAttributeString("ContentType", d.Value);
                        writer.WriteEndElement();
                    }
                    foreach (var o in this.overrides)
                    {
                        writer.WriteStartElement("Override", NsContentTypes);
                        writer.WriteAttributeString("PartName", o.Key);
                        writer.WriteAttributeString("ContentType", o.Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // The writer has been disposed by this point, so the stream holds the flushed XML.
                // The size field is kept equal to the byte count.
                entry.fileData = ms.ToArray();
                entry.fileDataSize = (uint)entry.fileData.Length;
            }
        }

        /// <summary>
        /// パーツの ContentType（指定が無ければ null）
        /// </summary>
        internal string GetOverride(string partName)
        {
            // The name is compared exactly as given apart from case, so callers must pass the
            // leading slash that stored keys always carry. An unlisted part gives null.
            foreach (var o in this.overrides)
            {
                if (string.Compare(o.Key, partName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return o.Value;
                }
            }
            return null;
        }

        private bool HasOverride(string partName)
        {
            foreach (var o in this.overrides)
            {
                if (string.Compare(o.Key, partName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
