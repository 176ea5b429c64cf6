/*
 * Finds the font faces installed on the machine by reading the font files directly, and serves
 * each face's metrics, character-to-glyph map, advance widths and embeddable subsets. The first
 * use of Installed scans the system and user font folders once, parsing each face's table
 * directory and its head, hhea, maxp, OS/2, post and name tables. Find and JapaneseFallback pick
 * faces from that list by normalized family name and style, falling back to a scored substitute. A
 * face's character map and widths are read lazily on the first GetGlyph or GetAdvance. Subset
 * reopens the file to build either a reduced TrueType file or, through CffSubset, a reduced CFF
 * table. Static state is guarded by two locks, and lazy per-face data by locking the face itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JalvoRia.PDF.Font
{
    /// <summary>
    /// One face of an installed TrueType / OpenType font file (.ttf, .otf, .ttc, .otc): its
    /// names, metrics, character map and glyph widths, and the subset of it that a PDF embeds.
    /// The installed faces are found by reading the font folders of the system, so no GDI call
    /// is needed to measure or embed a font.
    /// </summary>
    internal sealed class FontFile
    {
        /// <summary>
        /// Guards installed and the Japanese fallback fields.
        /// </summary>
        private static readonly object sync = new object();
        private static List<FontFile> installed;
        private static FontFile japaneseFallback;
        private static bool japaneseFallbackSearched;
        /// <summary>
        /// Results of Find by name, bold and italic, null results included, so each combination is
        /// searched once. It is guarded by locking the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<FontFile, bool>> found = new Dictionary<string, KeyValuePair<FontFile, bool>>();

        internal readonly string Path;
        /// <summary>
        /// Position of this face's table directory: 0 for a single font, or the face's entry for a
        /// collection.
        /// </summary>
        private readonly long offset;
        /// <summary>
        /// Maps a tag to {offset, length}. Offsets count from the start of the file, also inside a
        /// collection.
        /// </summary>
        private readonly Dictionary<string, long[]> tables = new Dictionary<string, long[]>();

        /// <summary> Family names in every language the name table holds, in their normalized form. </summary>
        internal readonly List<string> FamilyKeys = new List<string>();
        /// <summary>
        /// The Windows US English family name, or else the first one found; replaced by the
        /// typographic family name (ID 16) when the face has one.
        /// </summary>
        internal string FamilyName = "";
        internal string PostScriptName = "";
        internal bool Bold;
        internal bool Italic;
        internal bool IsCff;
        internal bool IsCidCff;
        internal bool FixedPitch;
        /// <summary> The face is made for Japanese (a Japanese name, or the JIS code page). </summary>
        internal bool Japanese;
        /// <summary>
        /// Set when a Windows name record in Japanese (language 0x0411) is found. Substitute ranks
        /// such faces above faces that only have the Japanese code page.
        /// </summary>
        internal bool JapaneseName;
        /// <summary> The font's licence (OS/2 fsType) allows embedding. </summary>
        internal bool Embeddable = true;
        internal int UnitsPerEm = 1000;
        internal int NumGlyphs;
        internal int Ascender;
        /// <summary>
        /// Stored positive: the values below the baseline in hhea and OS/2 are negated when read.
        /// </summary>
        internal int Descender;
        internal int LineGap;
        internal int WinAscent;
        internal int WinDescent;
        /// <summary> Typographic ascender and descender (OS/2), the em box of CJK fonts. </summary>
        internal int TypoAscender;
        internal int TypoDescender;
        internal int CapHeight;
        internal int XMin, YMin, XMax, YMax;
        internal int Weight = 400;
        internal double ItalicAngle;
        internal int UnderlinePosition;
        internal int UnderlineThickness;
        internal int StrikeoutPosition;
        internal int StrikeoutSize;
        /// <summary>
        /// 0 means 2-byte loca entries holding half offsets; any other value means 4-byte entries.
        /// </summary>
        private int indexToLocFormat;
        private int numberOfHMetrics;

        /// <summary>
        /// Maps a Unicode code point to a glyph. It stays null until LoadGlyphData runs, and also
        /// serves as that method's loaded flag.
        /// </summary>
        private Dictionary<int, int> cmap;
        /// <summary>
        /// Advance widths of the long horizontal metrics only; later glyphs share the last width.
        /// </summary>
        private ushort[] advances;
        /// <summary>
        /// CID of each glyph from the CFF charset, read on the first GetCid of a CID-keyed face.
        /// </summary>
        private int[] cids;

        private FontFile(string path, long offset)
        {
            Path = path;
            this.offset = offset;
        }

        #region installed fonts

        /// <summary>
        /// The faces of every font file in the font folders, read once per process.
        /// </summary>
        internal static List<FontFile> Installed
        {
            get
            {
                // The scan runs under the lock, so concurrent first callers wait for it, and every
                // later call gets the same list.
                lock (sync)
                {
                    if (installed == null)
                    {
                        installed = Scan();
                    }
                    return installed;
                }
            }
        }

        /// <summary>
        /// The Windows font folder plus the usual Linux and macOS system and user folders; Scan
        /// skips those that do not exist. Their order decides which of two equally scored faces
        /// comes first.
        /// </summary>
        private static List<string> FontFolders()
        {
            List<string> folders = new List<string>();
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (!string.IsNullOrEmpty(windows))
            {
                folders.Add(windows);
            }
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            folders.Add("/usr/share/fonts");
            folders.Add("/usr/local/share/fonts");
            if (!string.IsNullOrEmpty(home))
            {
                folders.Add(System.IO.Path.Combine(home, ".fonts"));
                folders.Add(System.IO.Path.Combine(home, ".local/share/fonts"));
            }
            folders.Add("/Library/Fonts");
            folders.Add("/System/Library/Fonts");
            return folders;
        }

        private static List<FontFile> Scan()
        {
            List<FontFile> faces = new List<FontFile>();
            // Keeps a file reached through two listed folders from being loaded twice.
            HashSet<string> seen = new HashSet<string>();
            foreach (string folder in FontFolders())
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                string[] files;
                try
                {
                    files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                }
                catch
                {
                    continue;
                }
                // Ordinal sorting fixes the face order between runs, and with it which face wins a
                // tie in Search and Substitute.
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                    // Files are chosen by extension only.
                    if ((ext != ".ttf" && ext != ".otf" && ext != ".ttc" && ext != ".otc") || !seen.Add(file))
                    {
                        continue;
                    }
                    try
                    {
                        Load(file, faces);
                    }
                    catch
                    {
                        // A damaged or unreadable file is skipped.
                    }
                }
            }
            return faces;
        }

        /// <summary>
        /// Reads every face of a file. A collection starts with the tag ttcf, has the face count at
        /// byte 8, and has one 4-byte directory offset per face from byte 12. Any other file is one
        /// face at offset 0. Faces that ReadFace rejects are left out, and read errors propagate to
        /// the caller.
        /// </summary>
        private static void Load(string path, List<FontFile> faces)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] head = ReadAt(fs, 0, 12);
                long[] offsets;
                if (Encoding.ASCII.GetString(head, 0, 4) == "ttcf")
                {
                    int count = (int)U32(head, 8);
                    byte[] list = ReadAt(fs, 12, count * 4);
                    offsets = new long[count];
                    for (int i = 0; i < count; i++)
                    {
                        offsets[i] = U32(list, i * 4);
                    }
                }
                else
                {
                    offsets = new long[] { 0 };
                }
                foreach (long faceOffset in offsets)
                {
                    FontFile face = new FontFile(path, faceOffset);
                    if (face.ReadFace(fs))
                    {
                        faces.Add(face);
                    }
                }
            }
        }

        /// <summary>
        /// The first face of a font file that is not among the installed ones (an EUDC file), or
        /// null when it cannot be read.
        /// </summary>
        internal static FontFile Open(string path)
        {
            try
            {
                List<FontFile> faces = new List<FontFile>();
                Load(path, faces);
                // Any failure gives null instead of an exception.
                return faces.Count > 0 ? faces[0] : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Names compare without spaces, case or width (ＭＳ Ｐゴシック matches MS Pゴシック).
        /// </summary>
        internal static string Normalize(string name)
        {
            // Hyphens and underscores are dropped too, so "Times_New-Roman" becomes
            // "timesnewroman". A null name gives an empty key.
            if (name == null)
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();
            foreach (char c in name.Normalize(NormalizationForm.FormKC))
            {
                if (!char.IsWhiteSpace(c) && c != '-' && c != '_')
                {
                    builder.Append(char.ToLowerInvariant(c));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Finds the face for a font name and style. exact tells whether a family of that name is
        /// installed; otherwise a face of the same kind stands in (a Japanese face for Japanese font
        /// names, serif or monospaced faces for such names, else a sans-serif face).
        /// </summary>
        internal static FontFile Find(string name, bool bold, bool italic, out bool exact)
        {
            string cacheKey = name + "|" + bold + "|" + italic;
            lock (found)
            {
                KeyValuePair<FontFile, bool> known;
                if (found.TryGetValue(cacheKey, out known))
                {
                    exact = known.Value;
                    return known.Key;
                }
            }
            // The search runs outside the lock, so two threads may search the same key; the later
            // store replaces the earlier one.
            FontFile face = Search(name, bold, italic, out exact);
            lock (found)
            {
                found[cacheKey] = new KeyValuePair<FontFile, bool>(face, exact);
            }
            return face;
        }

        /// <summary>
        /// A family matches when any of its normalized names, in any language, equals the key. An
        /// empty key matches nothing and goes straight to substitution. Without a match, every face
        /// whose FamilyName equals the substitute's joins the family, so bold and italic faces of
        /// the substitute family can still be chosen.
        /// </summary>
        private static FontFile Search(string name, bool bold, bool italic, out bool exact)
        {
            List<FontFile> faces = Installed;
            string key = Normalize(name);
            List<FontFile> family = new List<FontFile>();
            foreach (FontFile face in faces)
            {
                if (key.Length > 0 && face.FamilyKeys.Contains(key))
                {
                    family.Add(face);
                }
            }
            exact = family.Count > 0;
            if (!exact)
            {
                FontFile substitute = Substitute(key);
                if (substitute == null)
                {
                    return null;
                }
                foreach (FontFile face in faces)
                {
                    if (face.FamilyName == substitute.FamilyName)
                    {
                        family.Add(face);
                    }
                }
            }
            FontFile best = null;
            int bestScore = int.MinValue;
            foreach (FontFile face in family)
            {
                // A bold match counts 4 and an italic match 2. The distance of the weight from 700
                // (bold face) or 400, in whole hundreds, is subtracted. Example, asking for bold
                // upright: a bold upright face of weight 700 scores 6, while one counted as bold
                // from weight 600 scores 5. The first face with the top score wins.
                int score = (face.Bold == bold ? 4 : 0) + (face.Italic == italic ? 2 : 0) - Math.Abs(face.Weight - (face.Bold ? 700 : 400)) / 100;
                if (score > bestScore)
                {
                    best = face;
                    bestScore = score;
                }
            }
            return best;
        }

        /// <summary>
        /// The regular face that draws Japanese text, used for characters the chosen face lacks.
        /// </summary>
        internal static FontFile JapaneseFallback
        {
            get
            {
                lock (sync)
                {
                    if (!japaneseFallbackSearched)
                    {
                        // The key msgothic counts as Japanese and monospaced in Substitute, so a
                        // regular Japanese fixed-pitch face is preferred. The searched flag keeps
                        // a null result from being searched again.
                        japaneseFallback = Substitute("msgothic");
                        japaneseFallbackSearched = true;
                    }
                    return japaneseFallback;
                }
            }
        }

        /// <summary>
        /// True when any part occurs in key, compared ordinally.
        /// </summary>
        private static bool Contains(string key, params string[] parts)
        {
            foreach (string part in parts)
            {
                if (key.IndexOf(part, StringComparison.Ordinal) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses among regular faces only (neither bold nor italic), by score. The key counts as
        /// Japanese if it has any non-ASCII character or one of the listed Japanese family words.
        /// Serif and monospaced are guessed from words in the key.
        /// </summary>
        private static FontFile Substitute(string key)
        {
            bool japanese = false;
            foreach (char c in key)
            {
                if (c > 0x7f)
                {
                    japanese = true;
                }
            }
            japanese |= Contains(key, "gothic", "mincho", "meiryo", "yugoth", "yumin", "osaka", "hiragino", "ipa", "takao", "cjk");
            bool serif = Contains(key, "明朝", "mincho", "serif", "roman", "times", "century", "cambria", "georgia", "garamond", "book");
            bool mono = Contains(key, "mono", "courier", "consol") ||
                key == "msゴシック" || key == "msgothic" || key == "ms明朝" || key == "msmincho";
            FontFile best = null;
            int bestScore = int.MinValue;
            foreach (FontFile face in Installed)
            {
                if (face.Bold || face.Italic)
                {
                    continue;
                }
                string family = Normalize(face.FamilyName);
                int score = 0;
                if (japanese)
                {
                    // For Japanese keys, a Japanese name weighs 40 and the Japanese code page
                    // alone weighs 20.
                    score += face.JapaneseName ? 40 : face.Japanese ? 20 : 0;
                }
                else
                {
                    // Latin names: faces made for Latin text first, the metric-compatible ones
                    // (Liberation for Arial, Times and Courier) before the others.
                    score += face.Japanese ? 0 : 20;
                    score += Contains(family, "liberation") ? 6 : Contains(family, "dejavu") ? 4 : Contains(family, "noto") ? 2 : 0;
                }
                bool faceSerif = Contains(family, "serif", "mincho", "明朝", "roman", "times") && !Contains(family, "sansserif", "sans");
                bool faceMono = face.FixedPitch || Contains(family, "mono");
                // A serif match weighs 8 and a pitch match 4. Condensed, narrow, light or math
                // families lose 10. Example for the key arial: a face named Liberation Sans that
                // is not fixed-pitch scores 20+6+8+4 = 38, and a fixed-pitch DejaVu Sans Mono
                // scores 20+4+8 = 32.
                score += (faceSerif == serif ? 8 : 0) + (faceMono == mono ? 4 : 0);
                score -= Contains(family, "condensed", "light", "extralight", "math", "narrow") ? 10 : 0;
                if (score > bestScore)
                {
                    best = face;
                    bestScore = score;
                }
            }
            // null only when no regular face is installed.
            return best;
        }

        #endregion

        #region reading

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked. Reaching the end first
        /// throws EndOfStreamException, which Scan and Open catch.
        /// </summary>
        private static byte[] ReadAt(Stream stream, long position, int length)
        {
            byte[] data = new byte[length];
            stream.Seek(position, SeekOrigin.Begin);
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(data, read, length - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return data;
        }

        /// <summary>
        /// Big-endian unsigned 16-bit value; font tables store their numbers big-endian.
        /// </summary>
        internal static int U16(byte[] b, int o)
        {
            return (b[o] << 8) | b[o + 1];
        }

        /// <summary>
        /// Big-endian signed 16-bit value.
        /// </summary>
        internal static int S16(byte[] b, int o)
        {
            return (short)((b[o] << 8) | b[o + 1]);
        }

        /// <summary>
        /// Big-endian 32-bit value.
        /// </summary>
        internal static uint U32(byte[] b, int o)
        {
            return (uint)((b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]);
        }

        /// <summary>
        /// null when the face has no such table; otherwise reads the offset and length the
        /// directory gives.
        /// </summary>
        private byte[] ReadTable(Stream stream, string tag)
        {
            long[] entry;
            if (!tables.TryGetValue(tag, out entry))
            {
                return null;
            }
            return ReadAt(stream, entry[0], (int)entry[1]);
        }

        /// <summary>
        /// Reads the table with the given tag, or null when the face has none.
        /// </summary>
        internal byte[] ReadTable(string tag)
        {
            // Opens the file anew for each call.
            if (!tables.ContainsKey(tag))
            {
                return null;
            }
            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ReadTable(fs, tag);
            }
        }

        /// <summary>
        /// Reads the table directory at the face offset: the count at byte 4, then 16-byte records
        /// of tag, checksum, offset and length. It then fills the fields from the tables. Returns
        /// false, so that Load drops the face, when a required table is missing or no family name
        /// is found.
        /// </summary>
        private bool ReadFace(Stream fs)
        {
            byte[] dir = ReadAt(fs, offset, 12);
            int count = U16(dir, 4);
            byte[] records = ReadAt(fs, offset + 12, count * 16);
            for (int i = 0; i < count; i++)
            {
                string tag = Encoding.ASCII.GetString(records, i * 16, 4);
                tables[tag] = new long[] { U32(records, i * 16 + 8), U32(records, i * 16 + 12) };
            }
            if (!tables.ContainsKey("cmap") || !tables.ContainsKey("head") || !tables.ContainsKey("hhea") ||
                !tables.ContainsKey("hmtx") || !(tables.ContainsKey("glyf") || tables.ContainsKey("CFF ")))
            {
                return false;
            }
            // Because glyf or CFF is required above, a face without glyf has CFF outlines.
            IsCff = !tables.ContainsKey("glyf");

            byte[] head = ReadTable(fs, "head");
            // head holds units per em at 18, the bounding box at 36 to 42, macStyle at 44 (bit 0
            // bold, bit 1 italic) and the loca format at 50.
            UnitsPerEm = U16(head, 18);
            XMin = S16(head, 36);
            YMin = S16(head, 38);
            XMax = S16(head, 40);
            YMax = S16(head, 42);
            int macStyle = U16(head, 44);
            indexToLocFormat = S16(head, 50);
            Bold = (macStyle & 1) != 0;
            Italic = (macStyle & 2) != 0;

            byte[] hhea = ReadTable(fs, "hhea");
            // hhea holds the ascender, descender and line gap, and the count of long metrics at
            // 34.
            Ascender = S16(hhea, 4);
            Descender = -S16(hhea, 6);
            LineGap = S16(hhea, 8);
            numberOfHMetrics = U16(hhea, 34);
            // The hhea values stand in for the OS/2 ones when that table is missing or short. Cap
            // height defaults to 70% of the ascender, so 1854 gives 1297.
            WinAscent = Ascender;
            WinDescent = Descender;
            TypoAscender = Ascender;
            TypoDescender = Descender;
            CapHeight = Ascender * 7 / 10;

            byte[] maxp = ReadTable(fs, "maxp");
            NumGlyphs = maxp != null ? U16(maxp, 4) : 0;

            byte[] os2 = ReadTable(fs, "OS/2");
            // 78 bytes reach usWinDescent. The code page range needs 86 bytes, and sCapHeight
            // needs 90 bytes and table version 2.
            if (os2 != null && os2.Length >= 78)
            {
                Weight = U16(os2, 4);
                int fsType = U16(os2, 8);
                // Bit 1 is the restricted licence: such a font must not be embedded.
                Embeddable = (fsType & 0x000f) != 0x0002;
                StrikeoutSize = S16(os2, 26);
                StrikeoutPosition = S16(os2, 28);
                int fsSelection = U16(os2, 62);
                Italic |= (fsSelection & 1) != 0;
                // A weight of 600 or more also counts as bold.
                Bold |= (fsSelection & 0x20) != 0 || Weight >= 600;
                TypoAscender = S16(os2, 68);
                TypoDescender = -S16(os2, 70);
                WinAscent = U16(os2, 74);
                WinDescent = U16(os2, 76);
                if (os2.Length >= 86)
                {
                    Japanese = (U32(os2, 78) & (1u << 17)) != 0;
                }
                if (os2.Length >= 90 && U16(os2, 0) >= 2)
                {
                    CapHeight = S16(os2, 88);
                }
            }
            byte[] post = ReadTable(fs, "post");
            if (post != null && post.Length >= 16)
            {
                // post holds the italic angle as 16.16 fixed point, so 0xFFF40000 reads as -12. It
                // also holds the underline position and thickness, and isFixedPitch, which counts
                // as fixed when non-zero.
                ItalicAngle = (int)U32(post, 4) / 65536.0;
                UnderlinePosition = S16(post, 8);
                UnderlineThickness = S16(post, 10);
                FixedPitch = U32(post, 12) != 0;
            }
            // Defaults when the font gives none. With 2048 units per em: underline thickness 102
            // and position -204, and strikeout 614 above the baseline with the underline's
            // thickness.
            if (UnderlineThickness <= 0)
            {
                UnderlineThickness = UnitsPerEm / 20;
                UnderlinePosition = -UnitsPerEm / 10;
            }
            if (StrikeoutSize <= 0)
            {
                StrikeoutSize = UnderlineThickness;
                StrikeoutPosition = UnitsPerEm * 3 / 10;
            }
            ReadNames(ReadTable(fs, "name"));
            if (IsCff)
            {
                // Only the start of the CFF table is read here; the full charset waits until
                // GetCid needs it.
                IsCidCff = ReadCffTopIsCid(fs);
            }
            return FamilyName.Length > 0;
        }

        /// <summary>
        /// Walks the 12-byte name records, keeping family (1), PostScript (6) and typographic
        /// family (16) names. Records that point past the table are skipped.
        /// </summary>
        private void ReadNames(byte[] name)
        {
            if (name == null)
            {
                return;
            }
            int count = U16(name, 2);
            int strings = U16(name, 4);
            string typographic = null;
            for (int i = 0; i < count; i++)
            {
                int r = 6 + i * 12;
                int platform = U16(name, r);
                int encoding = U16(name, r + 2);
                int language = U16(name, r + 4);
                int id = U16(name, r + 6);
                int length = U16(name, r + 8);
                int start = strings + U16(name, r + 10);
                if ((id != 1 && id != 4 && id != 6 && id != 16) || start + length > name.Length)
                {
                    continue;
                }
                string text;
                // Unicode and Windows records are read as UTF-16 big-endian. Mac Roman records are
                // read as Latin-1 (code page 28591). Other encodings are ignored.
                if (platform == 0 || (platform == 3 && (encoding == 1 || encoding == 10 || encoding == 0)))
                {
                    text = Encoding.BigEndianUnicode.GetString(name, start, length);
                }
                else if (platform == 1 && encoding == 0)
                {
                    text = Encoding.GetEncoding(28591).GetString(name, start, length);
                }
                else
                {
                    continue;
                }
                if (id == 6)
                {
                    if (PostScriptName.Length == 0)
                    {
                        PostScriptName = text;
                    }
                    continue;
                }
                // Full names (4) are decoded but neither stored nor used as keys.
                if (id == 4)
                {
                    continue;
                }
                if (platform == 3 && language == 0x0411)
                {
                    JapaneseName = true;
                }
                // The first typographic name in US English, or from a non-Windows platform, is
                // kept for FamilyName.
                if (id == 16 && typographic == null && (language == 0x0409 || platform != 3))
                {
                    typographic = text;
                }
                // The first family name is kept until a Windows US English one replaces it.
                if (id == 1 && (FamilyName.Length == 0 || (platform == 3 && language == 0x0409)))
                {
                    FamilyName = text;
                }
                // Every family and typographic name in every language becomes a lookup key, added
                // once. So a face with English and Japanese names is found by either.
                string key = Normalize(text);
                if (key.Length > 0 && !FamilyKeys.Contains(key))
                {
                    FamilyKeys.Add(key);
                }
            }
            if (typographic != null)
            {
                FamilyName = typographic;
            }
            if (JapaneseName)
            {
                Japanese = true;
            }
        }

        #endregion

        #region characters and widths

        private void LoadGlyphData()
        {
            // Reads the widths and the character map once per face. The lock makes concurrent
            // first calls load only once, and cmap is set last, so a non-null cmap means both are
            // ready.
            lock (this)
            {
                if (cmap != null)
                {
                    return;
                }
                using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] hmtx = ReadTable(fs, "hmtx");
                    // Each long metric is 4 bytes with the advance first. The count is limited to
                    // what the table holds and is at least 1.
                    int count = Math.Max(1, Math.Min(numberOfHMetrics, hmtx.Length / 4));
                    ushort[] widths = new ushort[count];
                    for (int i = 0; i < count; i++)
                    {
                        widths[i] = (ushort)U16(hmtx, i * 4);
                    }
                    advances = widths;
                    cmap = ReadCmap(ReadTable(fs, "cmap"));
                }
            }
        }

        /// <summary>
        /// Picks one subtable by rank and turns it into a dictionary. Format 12 on Windows full
        /// Unicode, or on any Unicode platform, ranks 4; format 4 on Windows BMP ranks 3; format 4
        /// on the Unicode platform ranks 2; format 4 on Windows symbol ranks 1. Other formats are
        /// ignored. With no usable subtable the map is empty, so every character gives glyph 0.
        /// </summary>
        private static Dictionary<int, int> ReadCmap(byte[] data)
        {
            Dictionary<int, int> map = new Dictionary<int, int>();
            int count = U16(data, 2);
            int best = -1;
            int bestRank = 0;
            bool symbol = false;
            for (int i = 0; i < count; i++)
            {
                int platform = U16(data, 4 + i * 8);
                int encoding = U16(data, 6 + i * 8);
                int subtable = (int)U32(data, 8 + i * 8);
                int format = U16(data, subtable);
                int rank = 0;
                if (format == 12 && (platform == 3 && encoding == 10 || platform == 0))
                {
                    rank = 4;
                }
                else if (format == 4 && platform == 3 && encoding == 1)
                {
                    rank = 3;
                }
                else if (format == 4 && platform == 0)
                {
                    rank = 2;
                }
                else if (format == 4 && platform == 3 && encoding == 0)
                {
                    rank = 1;
                }
                if (rank > bestRank)
                {
                    best = subtable;
                    bestRank = rank;
                    // Only the symbol subtable gets the U+F0xx mirroring below.
                    symbol = rank == 1;
                }
            }
            if (best < 0)
            {
                return map;
            }
            if (U16(data, best) == 12)
            {
                // Format 12: the group count is at 12, followed by 12-byte groups of first code,
                // last code and first glyph. Codes past U+10FFFF are not mapped.
                int groups = (int)U32(data, best + 12);
                for (int g = 0; g < groups; g++)
                {
                    int p = best + 16 + g * 12;
                    uint start = U32(data, p);
                    uint end = U32(data, p + 4);
                    uint glyph = U32(data, p + 8);
                    for (uint c = start; c <= end && c <= 0x10ffff; c++)
                    {
                        map[(int)c] = (int)(glyph + (c - start));
                    }
                }
                return map;
            }
            // Format 4: the segment count is stored doubled at 6. End codes start at 14; after a
            // 2-byte pad come the start codes, deltas and range offsets, each array segments*2
            // bytes long.
            int segments = U16(data, best + 6) / 2;
            int ends = best + 14;
            int starts = ends + segments * 2 + 2;
            int deltas = starts + segments * 2;
            int ranges = deltas + segments * 2;
            for (int s = 0; s < segments; s++)
            {
                int start = U16(data, starts + s * 2);
                int end = U16(data, ends + s * 2);
                int delta = S16(data, deltas + s * 2);
                int rangeOffset = U16(data, ranges + s * 2);
                // 0xFFFF, the end marker of the last segment, is never mapped.
                for (int c = start; c <= end && c != 0xffff; c++)
                {
                    int glyph;
                    if (rangeOffset == 0)
                    {
                        // Delta arithmetic is modulo 65536: code 0x41 with delta -29 gives glyph
                        // 36.
                        glyph = (c + delta) & 0xffff;
                    }
                    else
                    {
                        // A range offset counts from its own place in the range-offset array to
                        // the glyph entry. A glyph read from there also gets the delta, unless it
                        // is 0.
                        int p = ranges + s * 2 + rangeOffset + (c - start) * 2;
                        if (p + 1 >= data.Length)
                        {
                            continue;
                        }
                        glyph = U16(data, p);
                        if (glyph != 0)
                        {
                            glyph = (glyph + delta) & 0xffff;
                        }
                    }
                    // Glyph 0 is not stored, so an unmapped code and a code mapped to glyph 0 both
                    // give GetGlyph's 0.
                    if (glyph != 0)
                    {
                        map[c] = glyph;
                        // A symbol font maps its characters at U+F0xx; the plain codes reach them too.
                        if (symbol && c >= 0xf000 && c <= 0xf0ff && !map.ContainsKey(c - 0xf000))
                        {
                            map[c - 0xf000] = glyph;
                        }
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// The glyph of a Unicode code point, or 0 (.notdef) when the face has none.
        /// </summary>
        internal int GetGlyph(int code)
        {
            LoadGlyphData();
            int glyph;
            return cmap.TryGetValue(code, out glyph) ? glyph : 0;
        }

        /// <summary>
        /// The advance width of a glyph in font units.
        /// </summary>
        internal int GetAdvance(int glyph)
        {
            LoadGlyphData();
            // Glyphs past the long metrics take the last advance; this is how hmtx lays out the
            // trailing glyphs.
            return glyph < advances.Length ? advances[glyph] : advances[advances.Length - 1];
        }

        /// <summary>
        /// The code that selects a glyph in an embedded subset: the CID for a CID-keyed CFF font,
        /// else the glyph number itself.
        /// </summary>
        internal int GetCid(int glyph)
        {
            if (!IsCidCff)
            {
                return glyph;
            }
            // The whole CFF table is read once, under the face's lock.
            lock (this)
            {
                if (cids == null)
                {
                    cids = ReadCffCharset(ReadTable("CFF "));
                }
            }
            if (glyph < cids.Length)
            {
                return cids[glyph];
            }
            // A glyph beyond the charset keeps its own number.
            return glyph;
        }

        #endregion

        #region TrueType subset

        /// <summary>
        /// The font program to embed, holding only the given glyphs (and the parts they are built
        /// from). Glyph numbers and CIDs stay as in the installed font. A TrueType font gives a
        /// TrueType file (FontFile2), a CFF font a bare CFF table (FontFile3).
        /// </summary>
        internal byte[] Subset(ICollection<int> glyphs)
        {
            // Glyph 0 (.notdef) is always added. The caller's collection is copied, not changed.
            SortedSet<int> used = new SortedSet<int>(glyphs);
            used.Add(0);
            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (IsCff)
                {
                    return new CffSubset(ReadTable(fs, "CFF ")).Build(used);
                }
                return SubsetTrueType(fs, used);
            }
        }

        /// <summary>
        /// Keeps every glyph number: unused glyphs get zero length in loca, and composite glyphs
        /// pull in their components first.
        /// </summary>
        private byte[] SubsetTrueType(Stream fs, SortedSet<int> used)
        {
            byte[] loca = ReadTable(fs, "loca");
            byte[] glyf = ReadTable(fs, "glyf");
            int glyphCount = NumGlyphs;
            // Format 0 loca stores offsets halved, so they are doubled; format 1 stores them
            // directly.
            Func<int, int> location = g => indexToLocFormat == 0 ? U16(loca, g * 2) * 2 : (int)U32(loca, g * 4);

            // Composite glyphs bring in their components.
            Queue<int> queue = new Queue<int>(used);
            // Components of components are walked too. Each new component is queued once, because
            // used.Add returns false for glyphs already present.
            while (queue.Count > 0)
            {
                int g = queue.Dequeue();
                if (g >= glyphCount)
                {
                    continue;
                }
                int start = location(g);
                int end = location(g + 1);
                // A glyph with fewer than 10 bytes has no outline, and a non-negative contour
                // count marks a simple glyph; neither has components.
                if (end - start < 10 || S16(glyf, start) >= 0)
                {
                    continue;
                }
                // Component records follow the 10-byte glyph header: flags, glyph index, then two
                // arguments of 2 bytes each when flag bit 0 is set or 1 byte each otherwise. Then
                // come 2, 4 or 8 bytes of scale for bits 3, 6 or 7. Bit 5 says another record
                // follows.
                int p = start + 10;
                while (true)
                {
                    int flags = U16(glyf, p);
                    int component = U16(glyf, p + 2);
                    if (used.Add(component))
                    {
                        queue.Enqueue(component);
                    }
                    p += 4 + ((flags & 1) != 0 ? 4 : 2);
                    p += (flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0;
                    if ((flags & 0x20) == 0)
                    {
                        break;
                    }
                }
            }

            MemoryStream newGlyf = new MemoryStream();
            // The new loca is always the 4-byte format, with one entry more than the glyph count.
            // Each kept glyph is padded to 4 bytes.
            byte[] newLoca = new byte[(glyphCount + 1) * 4];
            for (int g = 0; g < glyphCount; g++)
            {
                PutU32(newLoca, g * 4, (uint)newGlyf.Length);
                if (used.Contains(g))
                {
                    int start = location(g);
                    int length = location(g + 1) - start;
                    newGlyf.Write(glyf, start, length);
                    while (newGlyf.Length % 4 != 0)
                    {
                        newGlyf.WriteByte(0);
                    }
                }
            }
            PutU32(newLoca, glyphCount * 4, (uint)newGlyf.Length);

            byte[] head = ReadTable(fs, "head");
            // head is changed on the freshly read copy. checkSumAdjustment at 8 is zeroed so it
            // does not count in the file checksum, and the loca format at 50 becomes 1 to match
            // the 4-byte loca.
            PutU32(head, 8, 0);
            head[50] = 0;
            head[51] = 1;

            // Ordinal tag order gives a sorted table directory. cmap, name, OS/2 and post are not
            // copied.
            SortedDictionary<string, byte[]> output = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
            output["head"] = head;
            output["glyf"] = newGlyf.ToArray();
            output["loca"] = newLoca;
            foreach (string tag in new[] { "hhea", "hmtx", "maxp", "cvt ", "fpgm", "prep" })
            {
                byte[] table = ReadTable(fs, tag);
                if (table != null)
                {
                    output[tag] = table;
                }
            }
            return WriteSfnt(output);
        }

        /// <summary>
        /// Writes v big-endian at o.
        /// </summary>
        private static void PutU32(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24);
            b[o + 1] = (byte)(v >> 16);
            b[o + 2] = (byte)(v >> 8);
            b[o + 3] = (byte)v;
        }

        /// <summary>
        /// Sum of big-endian 32-bit words; a partial last word is padded with zeros.
        /// </summary>
        private static uint CheckSum(byte[] data)
        {
            uint sum = 0;
            for (int i = 0; i < data.Length; i += 4)
            {
                uint v = 0;
                for (int j = 0; j < 4; j++)
                {
                    v = (v << 8) | (i + j < data.Length ? data[i + j] : (byte)0);
                }
                sum += v;
            }
            return sum;
        }

        /// <summary>
        /// Writes the offset table and directory, then each table padded to 4 bytes. searchRange is
        /// 16 times the largest power of two not above the table count, entrySelector is its log,
        /// and rangeShift is the rest: 9 tables give 128, 3 and 16.
        /// </summary>
        private static byte[] WriteSfnt(SortedDictionary<string, byte[]> output)
        {
            int count = output.Count;
            int power = 1;
            int log = 0;
            while (power * 2 <= count)
            {
                power *= 2;
                log++;
            }
            byte[] header = new byte[12 + count * 16];
            PutU32(header, 0, 0x00010000);
            header[4] = (byte)(count >> 8);
            header[5] = (byte)count;
            header[6] = (byte)((power * 16) >> 8);
            header[7] = (byte)(power * 16);
            header[9] = (byte)log;
            header[10] = (byte)((count * 16 - power * 16) >> 8);
            header[11] = (byte)(count * 16 - power * 16);
            MemoryStream body = new MemoryStream();
            int i = 0;
            foreach (KeyValuePair<string, byte[]> table in output)
            {
                int r = 12 + i * 16;
                Encoding.ASCII.GetBytes(table.Key, 0, 4, header, r);
                PutU32(header, r + 4, CheckSum(table.Value));
                // Table offsets count from the start of the file and come after the whole
                // directory.
                PutU32(header, r + 8, (uint)(header.Length + body.Length));
                PutU32(header, r + 12, (uint)table.Value.Length);
                body.Write(table.Value, 0, table.Value.Length);
                while (body.Length % 4 != 0)
                {
                    body.WriteByte(0);
                }
                i++;
            }
            byte[] result = new byte[header.Length + body.Length];
            Array.Copy(header, result, header.Length);
            body.ToArray().CopyTo(result, header.Length);
            // The head table's checkSumAdjustment makes the whole file sum to 0xB1B0AFBA.
            if (output.ContainsKey("head"))
            {
                // The head record's place in the directory is its index in the sorted keys, the
                // same order in which the records were written.
                int headOffset = (int)U32(header, 12 + new List<string>(output.Keys).IndexOf("head") * 16 + 8);
                PutU32(result, headOffset + 8, 0xB1B0AFBA - CheckSum(result));
            }
            return result;
        }

        #endregion

        #region CFF

        private bool ReadCffTopIsCid(Stream fs)
        {
            // Any failure to parse the start of the table is taken to mean a name-keyed font.
            long[] entry = tables["CFF "];
            // The Top DICT sits near the start of the table; 4 KB holds it in every usual font.
            byte[] start = ReadAt(fs, entry[0], (int)Math.Min(entry[1], 4096));
            try
            {
                CffSubset cff = new CffSubset(start);
                return cff.IsCid;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs the whole CFF table, since the charset can lie anywhere in it.
        /// </summary>
        private static int[] ReadCffCharset(byte[] data)
        {
            CffSubset cff = new CffSubset(data);
            return cff.ReadCharset();
        }

        #endregion
    }
}
