/*
 * Collects, for each font resource, the codes drawn with it, then writes that font's PDF objects.
 * Add is called for each character as text is drawn: it appends the character's code in hex,
 * returns the advance width, and records code-to-glyph and code-to-Unicode pairs. Write, called
 * once afterwards, turns those records into the font dictionary, a descendant CIDFont, a
 * descriptor, a ToUnicode CMap and, for the embedded form, a subset of the face built from the
 * recorded glyphs. The Latin form writes only a TrueType dictionary and its descriptor.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JalvoRia.PDF.Font;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// A font resource of the document, in one of three forms:
    /// Embedded: a Type0 font (Identity-H) with the subset of the face's glyphs that were drawn;
    /// Japanese: a Type0 font that is not embedded, in Unicode (UniJIS-UCS2-H, Adobe-Japan1), so
    /// the reader's Japanese font draws it; Latin: a TrueType font that is not embedded, in
    /// WinAnsiEncoding. Widths always come from the face the text was measured with.
    /// </summary>
    internal sealed class FontObject
    {
        internal enum FontKind
        {
            Embedded,
            Japanese,
            Latin
        }

        /// <summary>
        /// Keys are matched against the requested name after FontFile.Normalize; Japanese and
        /// romanized spellings lead to the same PostScript name.
        /// </summary>
        private static readonly Dictionary<string, string> windowsNames = new Dictionary<string, string>
        {
            { "msゴシック", "MS-Gothic" }, { "msgothic", "MS-Gothic" },
            { "mspゴシック", "MS-PGothic" }, { "mspgothic", "MS-PGothic" },
            { "ms明朝", "MS-Mincho" }, { "msmincho", "MS-Mincho" },
            { "msp明朝", "MS-PMincho" }, { "mspmincho", "MS-PMincho" },
            { "msuigothic", "MS-UIGothic" },
            { "メイリオ", "Meiryo" }, { "meiryo", "Meiryo" }, { "meiryoui", "MeiryoUI" },
            { "游ゴシック", "YuGothic-Regular" }, { "yugothic", "YuGothic-Regular" },
            { "游明朝", "YuMincho-Regular" }, { "yumincho", "YuMincho-Regular" }
        };

        /// <summary>
        /// Null when code page 1252 cannot be loaded; IsWinAnsi then accepts only printable ASCII.
        /// The exception fallbacks make unmappable characters throw rather than be replaced.
        /// </summary>
        private static readonly Encoding winAnsi = GetWinAnsi();

        internal readonly FontKind Kind;
        internal readonly FontFile Face;
        /// <summary> Resource name (F1, F2, ...). </summary>
        internal readonly string Name;
        internal readonly int Number;
        private readonly string baseName;
        private readonly bool bold;
        private readonly bool italic;
        /// <summary>
        /// Maps each code (CID) to its glyph index and is filled only by the embedded form. It is
        /// sorted, so the widths and the subset come out in code order.
        /// </summary>
        private readonly SortedDictionary<int, int> codeToGlyph = new SortedDictionary<int, int>();
        /// <summary>
        /// Maps each code to the Unicode value it was drawn from and is read by ToUnicode; in the
        /// embedded form the first character drawn with a code is the one kept.
        /// </summary>
        private readonly SortedDictionary<int, int> codeToUnicode = new SortedDictionary<int, int>();

        internal FontObject(FontKind kind, FontFile face, string requestedName, bool bold, bool italic, string name, int number)
        {
            Kind = kind;
            Face = face;
            Name = name;
            Number = number;
            this.bold = bold;
            this.italic = italic;
            // The base name is fixed here from the requested name, before any text is drawn.
            baseName = BaseName(requestedName, face);
        }

        private static Encoding GetWinAnsi()
        {
            try
            {
                return Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The name a reader looks for: the PostScript name of a well-known Windows font, the
        /// requested name without spaces, or the PostScript name of the face drawn with.
        /// </summary>
        private static string BaseName(string requested, FontFile face)
        {
            string key = FontFile.Normalize(requested);
            string name;
            if (windowsNames.TryGetValue(key, out name))
            {
                return name;
            }
            // A name is kept as written only if it is non-empty and every character is printable
            // ASCII or a space; for example "Arial Black" becomes "ArialBlack".
            bool ascii = !string.IsNullOrEmpty(requested);
            foreach (char c in requested ?? "")
            {
                if (c > 0x7e || c <= 0x20 && c != ' ')
                {
                    ascii = false;
                }
            }
            if (ascii)
            {
                return requested.Replace(" ", "");
            }
            // Otherwise the face's PostScript name is used, or "Font" when there is no face or the
            // name is empty.
            return face != null && face.PostScriptName.Length > 0 ? face.PostScriptName : "Font";
        }

        /// <summary>
        /// Whether a character can be written in the Latin (WinAnsi) form.
        /// </summary>
        internal static bool IsWinAnsi(int code)
        {
            // Printable ASCII always qualifies, even when code page 1252 is unavailable.
            if (code >= 0x20 && code <= 0x7e)
            {
                return true;
            }
            // Control characters, 0x7F to 0x9F, and values beyond U+FFFF never qualify.
            if (code < 0xa0 || code > 0xffff || winAnsi == null)
            {
                return false;
            }
            try
            {
                // Because of the exception fallback, a character missing from 1252 throws and is
                // caught below as false; a single byte means the character maps.
                return winAnsi.GetBytes(new[] { (char)code }).Length == 1;
            }
            catch
            {
                return false;
            }
        }

        private double FaceWidth(int code)
        {
            // Advance is a fraction of the em, as the metrics class multiplies it by the pixel
            // size, so times 1000 gives glyph-space units.
            return ViewFont.Advance(Face, code) * 1000;
        }

        /// <summary>
        /// Width of a code of the Japanese form as the reader takes it: the widths written in /W
        /// (ASCII, yen sign, half-width katakana), else the default 1000.
        /// </summary>
        private double JapaneseWidth(int code)
        {
            // These ranges are exactly the codes Write lists in /W; every other code takes the
            // default width /DW 1000.
            if ((code >= 0x20 && code <= 0x7e) || code == 0xa5 || (code >= 0xff61 && code <= 0xff9f))
            {
                return Math.Round(FaceWidth(code));
            }
            return 1000;
        }

        /// <summary>
        /// Appends the code of one character to hex and gives the width (in 1/1000 of the font
        /// size) by which the reader advances after it.
        /// </summary>
        internal double Add(int unicode, StringBuilder hex)
        {
            switch (Kind)
            {
                case FontKind.Embedded:
                    {
                        // The glyph index is mapped to a CID by the face; if one code is reached
                        // from several glyphs, codeToGlyph keeps the last one.
                        int glyph = Face.GetGlyph(unicode);
                        int code = Face.GetCid(glyph);
                        codeToGlyph[code] = glyph;
                        if (!codeToUnicode.ContainsKey(code))
                        {
                            codeToUnicode[code] = unicode;
                        }
                        hex.Append(code.ToString("X4"));
                        // The advance in font units is scaled to 1000 per em. Example: 1229 units
                        // in a 2048-unit em gives round(600.1) = 600.
                        return Math.Round(Face.GetAdvance(glyph) * 1000.0 / Face.UnitsPerEm);
                    }
                case FontKind.Japanese:
                    {
                        // UCS-2 has no room for supplementary characters: the geta mark stands in.
                        int code = unicode > 0xffff ? 0x3013 : unicode;
                        // Every supplementary character shares 0x3013, so the ToUnicode entry
                        // keeps only the last one drawn.
                        codeToUnicode[code] = unicode;
                        hex.Append(code.ToString("X4"));
                        return JapaneseWidth(code);
                    }
                default:
                    {
                        // Expects a character IsWinAnsi accepted: codes up to 0x7E are written as
                        // they are, and others take their single 1252 byte, for example U+20AC
                        // becomes 0x80.
                        int code = unicode <= 0x7e ? unicode : winAnsi.GetBytes(new[] { (char)unicode })[0];
                        codeToUnicode[code] = unicode;
                        hex.Append(code.ToString("X2"));
                        // The width is looked up by the Unicode character, not by the byte
                        // written.
                        return Math.Round(FaceWidth(unicode));
                    }
            }
        }

        private static string Style(bool bold, bool italic)
        {
            // Suffix added to the names of the non-embedded forms, for example ",BoldItalic".
            return bold && italic ? ",BoldItalic" : bold ? ",Bold" : italic ? ",Italic" : "";
        }

        private string Descriptor(Writer writer, int number, string fontName, int fontFile, string fontFileKey)
        {
            // Converts face units to 1000 per em; without a face, fixed values are written.
            double scale = Face == null ? 1 : 1000.0 / Face.UnitsPerEm;
            // Flag 32 marks a nonsymbolic (Latin) font and 4 a symbolic one; flag 1 adds fixed
            // pitch and flag 64 italic.
            int flags = Kind == FontKind.Latin ? 32 : 4;
            if (Face != null && Face.FixedPitch)
            {
                flags |= 1;
            }
            if (italic || (Face != null && Face.Italic))
            {
                flags |= 64;
            }
            string bbox = Face == null ? "0 -120 1000 880" :
                Writer.Num(Face.XMin * scale) + " " + Writer.Num(Face.YMin * scale) + " " + Writer.Num(Face.XMax * scale) + " " + Writer.Num(Face.YMax * scale);
            string text = "<< /Type /FontDescriptor /FontName " + Writer.Name(fontName) + " /Flags " + flags +
                " /FontBBox [ " + bbox + " ] /ItalicAngle " + Writer.Num(Face == null ? 0 : Face.ItalicAngle) +
                " /Ascent " + Writer.Num(Face == null ? 880 : Face.Ascender * scale) +
                " /Descent " + Writer.Num(Face == null ? -120 : -Face.Descender * scale) +
                " /CapHeight " + Writer.Num(Face == null ? 700 : Face.CapHeight * scale) +
                " /StemV " + (bold || (Face != null && Face.Bold) ? 120 : 80) +
                " /FontWeight " + (bold ? 700 : Face == null ? 400 : Face.Weight);
            // Only the embedded form passes a font file number, with the key FontFile2 for
            // TrueType outlines or FontFile3 for CFF.
            if (fontFile != 0)
            {
                text += " /" + fontFileKey + " " + fontFile + " 0 R";
            }
            return text + " >>";
        }

        private static string Widths(SortedDictionary<int, double> widths)
        {
            StringBuilder text = new StringBuilder("[");
            // Each run of consecutive codes becomes "first [ w1 w2 ... ]"; previous starts at -2
            // so that the first code, even 0, opens a run. Example: codes 1, 2 and 5 give [ 1 [ w
            // w ] 5 [ w ] ].
            int previous = -2;
            foreach (KeyValuePair<int, double> pair in widths)
            {
                if (pair.Key != previous + 1)
                {
                    if (previous >= 0)
                    {
                        text.Append(" ]");
                    }
                    text.Append(' ').Append(pair.Key).Append(" [");
                }
                text.Append(' ').Append(Writer.Num(pair.Value));
                previous = pair.Key;
            }
            if (previous >= 0)
            {
                text.Append(" ]");
            }
            return text.Append(" ]").ToString();
        }

        private byte[] ToUnicode()
        {
            StringBuilder text = new StringBuilder();
            text.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
            text.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
            text.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
            text.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
            List<KeyValuePair<int, int>> pairs = new List<KeyValuePair<int, int>>(codeToUnicode);
            // Entries are written in beginbfchar blocks of at most 100; for example, 250 codes
            // give blocks of 100, 100 and 50.
            for (int start = 0; start < pairs.Count; start += 100)
            {
                int count = Math.Min(100, pairs.Count - start);
                text.Append(count).Append(" beginbfchar\n");
                for (int i = start; i < start + count; i++)
                {
                    // The Unicode value is written as UTF-16BE, so a supplementary character takes
                    // a surrogate pair, eight hex digits.
                    byte[] unicode = Encoding.BigEndianUnicode.GetBytes(char.ConvertFromUtf32(pairs[i].Value));
                    text.Append('<').Append(pairs[i].Key.ToString("X4")).Append("> ").Append(Writer.Hex(unicode)).Append('\n');
                }
                text.Append("endbfchar\n");
            }
            text.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
            return Encoding.ASCII.GetBytes(text.ToString());
        }

        /// <summary>
        /// Writes the font objects (called once every page has been drawn).
        /// </summary>
        internal void Write(Writer writer, Document document)
        {
            int descendant = document.NewNumber();
            int descriptor = document.NewNumber();
            int toUnicode = 0;
            // The Latin form needs no ToUnicode or descendant font, since WinAnsiEncoding already
            // maps bytes to characters.
            if (Kind == FontKind.Latin)
            {
                StringBuilder widths = new StringBuilder();
                // /Widths covers codes 32 to 255. Each byte is turned back into its character
                // through 1252 so the face width matches what the reader draws; bytes that 1252
                // leaves undefined take the width of a space.
                for (int code = 32; code <= 255; code++)
                {
                    int unicode = code;
                    if (code >= 0x80 && winAnsi != null)
                    {
                        try
                        {
                            unicode = winAnsi.GetString(new[] { (byte)code })[0];
                        }
                        catch
                        {
                            unicode = 0x20;
                        }
                    }
                    widths.Append(Writer.Num(Math.Round(FaceWidth(unicode)))).Append(' ');
                }
                string name = baseName + Style(bold, italic);
                writer.WriteObject(descriptor, Descriptor(writer, descriptor, name, 0, null));
                writer.WriteObject(Number, "<< /Type /Font /Subtype /TrueType /BaseFont " + Writer.Name(name) +
                    " /FirstChar 32 /LastChar 255 /Widths [ " + widths + "] /Encoding /WinAnsiEncoding /FontDescriptor " + descriptor + " 0 R >>");
                return;
            }

            // The ToUnicode CMap maps the two-byte codes back to text for the Type0 forms.
            toUnicode = document.NewNumber();
            writer.WriteStream(toUnicode, "", ToUnicode(), true);
            SortedDictionary<int, double> cidWidths = new SortedDictionary<int, double>();
            string fontName;
            string subtype;
            string systemInfo;
            string extra = "";
            if (Kind == FontKind.Embedded)
            {
                // Widths are taken per CID from the glyph recorded for that CID.
                foreach (KeyValuePair<int, int> pair in codeToGlyph)
                {
                    cidWidths[pair.Key] = Math.Round(Face.GetAdvance(pair.Value) * 1000.0 / Face.UnitsPerEm);
                }
                // The subset name is a tag, "+", and the face's PostScript name without spaces, or
                // the base name when the face has none.
                fontName = SubsetTag() + "+" + (Face.PostScriptName.Length > 0 ? Face.PostScriptName.Replace(" ", "") : baseName);
                // The program holds only the glyphs recorded in codeToGlyph.
                byte[] program = Face.Subset(codeToGlyph.Values);
                int fontFile = document.NewNumber();
                if (Face.IsCff)
                {
                    writer.WriteStream(fontFile, "/Subtype /CIDFontType0C", program, true);
                    subtype = "CIDFontType0";
                }
                else
                {
                    // /Length1 gives the length of the TrueType program before compression.
                    writer.WriteStream(fontFile, "/Length1 " + program.Length, program, true);
                    subtype = "CIDFontType2";
                    // With /Identity the reader uses each CID directly as the glyph index in the
                    // program.
                    extra = " /CIDToGIDMap /Identity";
                }
                writer.WriteObject(descriptor, Descriptor(writer, descriptor, fontName, fontFile, Face.IsCff ? "FontFile3" : "FontFile2"));
                // Strings go through writer.Text with the number of the descendant object that
                // holds them.
                systemInfo = "<< /Registry " + writer.Text("Adobe", descendant) + " /Ordering " + writer.Text("Identity", descendant) + " /Supplement 0 >>";
            }
            else
            {
                // Widths are keyed by Adobe-Japan1 CID: ASCII maps to CIDs 1 to 95 (for example
                // 'A' 0x41 gives 34), except the backslash, which goes to CID 97. The yen sign
                // takes CID 61 and half-width katakana U+FF61 to U+FF9F take CIDs 327 to 389.
                for (int code = 0x20; code <= 0x7e; code++)
                {
                    cidWidths[code == 0x5c ? 97 : code - 31] = JapaneseWidth(code);
                }
                cidWidths[61] = JapaneseWidth(0xa5);
                for (int code = 0xff61; code <= 0xff9f; code++)
                {
                    cidWidths[code - 0xff61 + 327] = JapaneseWidth(code);
                }
                fontName = baseName;
                // No font file is written; the subtype follows the outline kind of the measuring
                // face.
                subtype = Face != null && Face.IsCff ? "CIDFontType0" : "CIDFontType2";
                writer.WriteObject(descriptor, Descriptor(writer, descriptor, fontName + Style(bold, italic), 0, null));
                systemInfo = "<< /Registry " + writer.Text("Adobe", descendant) + " /Ordering " + writer.Text("Japan1", descendant) + " /Supplement 2 >>";
            }
            // The non-embedded forms carry the style suffix in /BaseFont; the embedded name
            // already names the subset.
            string styledName = Kind == FontKind.Embedded ? fontName : fontName + Style(bold, italic);
            writer.WriteObject(descendant, "<< /Type /Font /Subtype /" + subtype + " /BaseFont " + Writer.Name(styledName) +
                " /CIDSystemInfo " + systemInfo + " /FontDescriptor " + descriptor + " 0 R /DW 1000 /W " + Widths(cidWidths) + extra + " >>");
            // Identity-H takes the two-byte codes as CIDs, while UniJIS-UCS2-H takes them as UCS-2
            // characters.
            writer.WriteObject(Number, "<< /Type /Font /Subtype /Type0 /BaseFont " + Writer.Name(styledName) +
                " /Encoding /" + (Kind == FontKind.Embedded ? "Identity-H" : "UniJIS-UCS2-H") +
                " /DescendantFonts [ " + descendant + " 0 R ] /ToUnicode " + toUnicode + " 0 R >>");
        }

        /// <summary>
        /// Six capital letters that mark a subset font, taken from the glyphs it holds.
        /// </summary>
        private string SubsetTag()
        {
            // The tag depends only on the PostScript name and the glyph list, so the same subset
            // always gets the same tag.
            StringBuilder key = new StringBuilder(Face.PostScriptName);
            foreach (int glyph in codeToGlyph.Values)
            {
                key.Append(',').Append(glyph);
            }
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key.ToString()));
            }
            StringBuilder tag = new StringBuilder();
            for (int i = 0; i < 6; i++)
            {
                // Each of the first six hash bytes, taken modulo 26, picks a letter from A to Z.
                tag.Append((char)('A' + hash[i] % 26));
            }
            return tag.ToString();
        }
    }
}
