/*
 * Builds the fixed XML text of the parts a new workbook starts from, as plain strings, with one
 * member per part. app, workbook and theme turn the version into a year through Year and use it to
 * pick values. RootRelationships, app, styles, workbook and theme pass their text through
 * ToStrict. Content_Types, Relationships, core and worksheet do not depend on the version.
 * DefaultRowHeight returns a height in points, the unit that worksheet takes for its row height.
 */
using System;
using System.Globalization;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 新規作成するブックの初期パーツ（最小限の SpreadsheetML）
    /// version は年（2007, 2010, 2013, 2016 ...）、負の値は strict
    /// </summary>
    internal static class XlsxInitial
    {
        /// <summary>
        /// Every part begins with this declaration: standalone yes, followed by CRLF before the
        /// root element.
        /// </summary>
        private const string XmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n";
        /// <summary>
        /// These three constants are the transitional namespaces that ToStrict searches for and
        /// replaces.
        /// </summary>
        private const string NsMain = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private const string NsRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private const string NsDrawing = "http://schemas.openxmlformats.org/drawingml/2006/main";
        /// <summary>
        /// This is kept apart from NsRel. ToStrict replaces NsRel but never this package namespace,
        /// so relationship files keep it in both modes.
        /// </summary>
        private const string NsPackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// 既定のフォント名
        /// </summary>
        internal const string DEFAULTFONTNAME = "ＭＳ Ｐゴシック";

        /// <summary>
        /// [Content_Types].xml
        /// </summary>
        internal static readonly string Content_Types = XmlHeader
            + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
            + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
            + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
            + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
            + "<Override PartName=\"/xl/theme/theme1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.theme+xml\"/>"
            + "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>"
            + "<Override PartName=\"/docProps/core.xml\" ContentType=\"application/vnd.openxmlformats-package.core-properties+xml\"/>"
            + "<Override PartName=\"/docProps/app.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.extended-properties+xml\"/>"
            + "</Types>";

        /// <summary>
        /// 空のリレーション（*.rels）
        /// </summary>
        internal static readonly string Relationships = XmlHeader
            + "<Relationships xmlns=\"" + NsPackageRel + "\"/>";

        /// <summary>
        /// docProps/core.xml（作成日時は現在）
        /// </summary>
        internal static string core
        {
            get
            {
                // The value is computed on every read, so each call yields a fresh timestamp, and
                // created and modified get the same value. InvariantCulture and the literal Z keep
                // the text independent of the current culture.
                string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
                return XmlHeader
                    + "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\""
                    + " xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:dcterms=\"http://purl.org/dc/terms/\""
                    + " xmlns:dcmitype=\"http://purl.org/dc/dcmitype/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"
                    + "<dc:creator></dc:creator><cp:lastModifiedBy></cp:lastModifiedBy>"
                    + "<dcterms:created xsi:type=\"dcterms:W3CDTF\">" + now + "</dcterms:created>"
                    + "<dcterms:modified xsi:type=\"dcterms:W3CDTF\">" + now + "</dcterms:modified>"
                    + "</cp:coreProperties>";
            }
        }

        private static int Year(xlsxVersion version)
        {
            // Drops the strict sign and raises anything below 2007 to 2007. For example, -2013
            // gives 2013 and 0 gives 2007. Callers then switch on this year.
            int year = Math.Abs((int)version);
            return year < 2007 ? 2007 : year;
        }

        private static bool IsStrict(xlsxVersion version)
        {
            // A negative enum value is the only strict marker; Year reads the year from its
            // magnitude.
            return (int)version < 0;
        }

        /// <summary>
        /// strict の名前空間に置き換える
        /// </summary>
        private static string ToStrict(string xml, xlsxVersion version)
        {
            // Transitional text is returned unchanged.
            if (!IsStrict(version))
            {
                return xml;
            }
            return xml.Replace(NsMain, "http://purl.oclc.org/ooxml/spreadsheetml/main")
                .Replace(NsRel, "http://purl.oclc.org/ooxml/officeDocument/relationships")
                .Replace(NsDrawing, "http://purl.oclc.org/ooxml/drawingml/main")
                .Replace("http://schemas.openxmlformats.org/officeDocument/2006/extended-properties",
                    "http://purl.oclc.org/ooxml/officeDocument/extendedProperties")
                .Replace("http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes",
                    "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes");
        }

        /// <summary>
        /// _rels/.rels
        /// </summary>
        internal static string RootRelationships(xlsxVersion version)
        {
            // The Targets are relative to the package root and name the same parts that
            // Content_Types overrides. Renaming one of those parts therefore means changing both
            // strings.
            string rels = XmlHeader
                + "<Relationships xmlns=\"" + NsPackageRel + "\">"
                + "<Relationship Id=\"rId3\" Type=\"" + NsRel + "/extended-properties\" Target=\"docProps/app.xml\"/>"
                + "<Relationship Id=\"rId2\" Type=\"" + NsPackageRel + "/metadata/core-properties\" Target=\"docProps/core.xml\"/>"
                + "<Relationship Id=\"rId1\" Type=\"" + NsRel + "/officeDocument\" Target=\"xl/workbook.xml\"/>"
                + "</Relationships>";
            return ToStrict(rels, version);
        }

        /// <summary>
        /// docProps/app.xml
        /// </summary>
        internal static string app(xlsxVersion version)
        {
            string appVersion;
            // Years without a case, such as 2011 or 2016, fall to the default branch. Because Year
            // raises earlier values to 2007, any version below 2007 takes the 2007 branch.
            switch (Year(version))
            {
                case 2007: appVersion = "12.0000"; break;
                case 2010: appVersion = "14.0300"; break;
                case 2013: appVersion = "15.0300"; break;
                default: appVersion = "16.0300"; break;
            }

            string app = XmlHeader
                + "<Properties xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/extended-properties\""
                + " xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\">"
                + "<Application>Microsoft Excel</Application><DocSecurity>0</DocSecurity><ScaleCrop>false</ScaleCrop>"
                + "<Company></Company><LinksUpToDate>false</LinksUpToDate><SharedDoc>false</SharedDoc>"
                + "<HyperlinksChanged>false</HyperlinksChanged><AppVersion>" + appVersion + "</AppVersion>"
                + "</Properties>";
            return ToStrict(app, version);
        }

        /// <summary>
        /// xl/styles.xml
        /// </summary>
        internal static string styles(xlsxVersion version)
        {
            // The single font uses DEFAULTFONTNAME at 11 points, the same size that
            // DefaultRowHeight falls back to.
            string font = "<font><sz val=\"11\"/><color theme=\"1\"/><name val=\"" + DEFAULTFONTNAME
                + "\"/><family val=\"3\"/><charset val=\"128\"/><scheme val=\"minor\"/></font>";

            // Each count attribute is written by hand and equals the number of children that
            // follow it. Adding a font, fill, border or xf therefore means raising its count as
            // well. The fills none and gray125 take fill ids 0 and 1.
            string styles = XmlHeader
                + "<styleSheet xmlns=\"" + NsMain + "\">"
                + "<fonts count=\"1\">" + font + "</fonts>"
                + "<fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>"
                + "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>"
                + "<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"><alignment vertical=\"center\"/></xf></cellStyleXfs>"
                + "<cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"><alignment vertical=\"center\"/></xf></cellXfs>"
                + "<cellStyles count=\"1\"><cellStyle name=\"標準\" xfId=\"0\" builtinId=\"0\"/></cellStyles>"
                + "<dxfs count=\"0\"/>"
                + "<tableStyles count=\"0\" defaultTableStyle=\"TableStyleMedium2\" defaultPivotStyle=\"PivotStyleLight16\"/>"
                + "</styleSheet>";
            return ToStrict(styles, version);
        }

        /// <summary>
        /// xl/workbook.xml（シートは CreateNewSheet で追加する）
        /// </summary>
        internal static string workbook(xlsxVersion version)
        {
            string themeVersion;
            string calcId;
            // Both values come from one switch so they stay paired for each year. As in app,
            // unmatched years use the default pair.
            switch (Year(version))
            {
                case 2007: themeVersion = "124226"; calcId = "125725"; break;
                case 2010: themeVersion = "124226"; calcId = "145621"; break;
                case 2013: themeVersion = "153222"; calcId = "152511"; break;
                default: themeVersion = "164011"; calcId = "162913"; break;
            }

            // sheets is written empty as a placeholder, and calcPr follows it. Sheet entries must
            // therefore go inside sheets rather than be appended at the end of the workbook.
            string workbook = XmlHeader
                + "<workbook xmlns=\"" + NsMain + "\" xmlns:r=\"" + NsRel + "\">"
                + "<workbookPr defaultThemeVersion=\"" + themeVersion + "\"/>"
                + "<bookViews><workbookView xWindow=\"0\" yWindow=\"0\" windowWidth=\"20490\" windowHeight=\"7755\"/></bookViews>"
                + "<sheets/>"
                + "<calcPr calcId=\"" + calcId + "\"/>"
                + "</workbook>";
            return ToStrict(workbook, version);
        }

        /// <summary>
        /// 新しいシート（xl/worksheets/sheet?.xml）
        /// </summary>
        internal static string worksheet(double defaultRowHeight, bool tabSelected)
        {
            // defaultRowHeight is written with at most two decimals in the invariant culture: 13.5
            // gives 13.5, 15 gives 15 and 13.333 gives 13.33. tabSelected adds its attribute only
            // when true and is otherwise left out.
            return XmlHeader
                + "<worksheet xmlns=\"" + NsMain + "\" xmlns:r=\"" + NsRel + "\">"
                + "<dimension ref=\"A1\"/>"
                + "<sheetViews><sheetView " + (tabSelected ? "tabSelected=\"1\" " : "") + "workbookViewId=\"0\"/></sheetViews>"
                + "<sheetFormatPr defaultRowHeight=\"" + defaultRowHeight.ToString("0.##", CultureInfo.InvariantCulture) + "\"/>"
                + "<sheetData/>"
                + "<pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\"/>"
                + "</worksheet>";
        }

        /// <summary>
        /// xl/theme/theme1.xml（Office テーマ）
        /// </summary>
        internal static string theme(xlsxVersion version)
        {
            // Years before 2013, which after clamping means 2007 through 2012, take the first
            // color set and Cambria as the major latin font. Later years take the second set and
            // Calibri Light.
            bool old = Year(version) < 2013;
            string[] colors = old
                ? new[] { "1F497D", "EEECE1", "4F81BD", "C0504D", "9BBB59", "8064A2", "4BACC6", "F79646", "0000FF", "800080" }
                : new[] { "44546A", "E7E6E6", "4472C4", "ED7D31", "A5A5A5", "FFC000", "5B9BD5", "70AD47", "0563C1", "954F72" };
            string jpan = DEFAULTFONTNAME;
            string jpanMinor = DEFAULTFONTNAME;

            var sb = new System.Text.StringBuilder();
            sb.Append(XmlHeader);
            sb.Append("<a:theme xmlns:a=\"" + NsDrawing + "\" name=\"Office Theme\"><a:themeElements>");
            sb.Append("<a:clrScheme name=\"Office\">");
            sb.Append("<a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1>");
            sb.Append("<a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1>");
            // names and each colors array are parallel ten-entry arrays, so colors[i] fills
            // names[i]. dk1 and lt1 are written before the loop as system colors and are not part
            // of it.
            string[] names = { "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" };
            for (int i = 0; i < names.Length; ++i)
            {
                sb.Append("<a:" + names[i] + "><a:srgbClr val=\"" + colors[i] + "\"/></a:" + names[i] + ">");
            }
            sb.Append("</a:clrScheme>");
            sb.Append("<a:fontScheme name=\"Office\">");
            sb.Append("<a:majorFont><a:latin typeface=\"" + (old ? "Cambria" : "Calibri Light") + "\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>"
                + "<a:font script=\"Jpan\" typeface=\"" + jpan + "\"/></a:majorFont>");
            sb.Append("<a:minorFont><a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>"
                + "<a:font script=\"Jpan\" typeface=\"" + jpanMinor + "\"/></a:minorFont>");
            sb.Append("</a:fontScheme>");
            sb.Append("<a:fmtScheme name=\"Office\"><a:fillStyleLst>");
            // The fill, line, effect and background lists each get exactly three entries. The
            // three line entries differ only in their w value.
            for (int i = 0; i < 3; ++i)
            {
                sb.Append("<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>");
            }
            sb.Append("</a:fillStyleLst><a:lnStyleLst>");
            foreach (var w in new[] { "6350", "12700", "19050" })
            {
                sb.Append("<a:ln w=\"" + w + "\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>"
                    + "<a:prstDash val=\"solid\"/><a:miter lim=\"800000\"/></a:ln>");
            }
            sb.Append("</a:lnStyleLst><a:effectStyleLst>");
            for (int i = 0; i < 3; ++i)
            {
                sb.Append("<a:effectStyle><a:effectLst/></a:effectStyle>");
            }
            sb.Append("</a:effectStyleLst><a:bgFillStyleLst>");
            for (int i = 0; i < 3; ++i)
            {
                sb.Append("<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>");
            }
            sb.Append("</a:bgFillStyleLst></a:fmtScheme>");
            sb.Append("</a:themeElements><a:objectDefaults/><a:extraClrSchemeLst/></a:theme>");

            return ToStrict(sb.ToString(), version);
        }

        /// <summary>
        /// フォントに合わせた既定の行の高さ（ポイント）
        /// </summary>
        internal static double DefaultRowHeight(string fontName, double fontPoint)
        {
            // Sizes of zero or below fall back to 11 points, so 0 or -3 is treated like 11.
            if (fontPoint <= 0)
            {
                fontPoint = 11;
            }
            // Fonts whose name starts with 游 scale by 18.75/11. All others, including a null name,
            // scale by 13.5/11.
            double ratio = (fontName != null && fontName.StartsWith("游")) ? 18.75 / 11 : 13.5 / 11;
            // The result is rounded to the nearest quarter point, with halves away from zero. For
            // example, 10 points in a non-游 font gives 12.27 × 4 = 49.09, which rounds to 49, and
            // 49 / 4 = 12.25. At 11 points the result is exactly 13.5, or 18.75 for a 游 font.
            return Math.Round(fontPoint * ratio * 4, MidpointRounding.AwayFromZero) / 4;
        }
    }
}
