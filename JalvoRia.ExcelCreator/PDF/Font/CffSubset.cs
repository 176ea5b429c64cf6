/*
 * Parses a CFF table held in memory and rebuilds it so that it holds only the glyphs and
 * subroutines a document needs. The constructor locates the header, Name INDEX, Top DICT INDEX and
 * String INDEX, and parses the first Top DICT. Every later step reads its offsets out of that
 * parsed Top DICT. Build runs each kept glyph's charstring through Scan to mark the local and
 * global subroutines it reaches. It then writes the new table in two passes: the DICTs are first
 * sized with zero placeholder operands, the offsets of the parts that follow are worked out from
 * those sizes, and the DICTs are written again with the real offsets. ReadCharset and IsCid are
 * also used on their own to read CIDs and the kind of font.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JalvoRia.PDF.Font
{
    /// <summary>
    /// Reads a CFF font program (the "CFF " table of an OpenType font) and writes the subset of it
    /// that a PDF embeds. A CID-keyed font keeps only the used glyphs and keeps their CIDs; a
    /// name-keyed font keeps its glyph numbers and empties the unused glyphs. Subroutines that no
    /// kept glyph calls are emptied in both, so their numbering stays.
    /// </summary>
    internal sealed class CffSubset
    {
        /// <summary>
        /// One DICT operator with its operands. Raw keeps the operand bytes exactly as stored, so
        /// an unchanged entry can be copied byte for byte. Values holds the decoded numbers, which
        /// are read only where an operand is an offset or a size.
        /// </summary>
        private sealed class Entry
        {
            internal int Op;
            internal byte[] Raw;
            internal List<double> Values = new List<double>();
        }

        /// <summary>
        /// The whole CFF table; every position stored or computed in this class is an absolute
        /// index into it.
        /// </summary>
        private readonly byte[] data;
        private readonly int headerSize;
        /// <summary>
        /// Start of the Name INDEX, which follows the header directly; the header's size is its
        /// third byte.
        /// </summary>
        private readonly int nameIndex;
        private readonly int topIndex;
        /// <summary>
        /// Start of the String INDEX. The Global Subr INDEX follows it, and Build finds that INDEX
        /// by skipping this one.
        /// </summary>
        private readonly int stringIndex;
        /// <summary>
        /// Parsed operators of the first Top DICT; only that one font of the table is read or
        /// written.
        /// </summary>
        private readonly List<Entry> top;

        internal CffSubset(byte[] data)
        {
            this.data = data;
            headerSize = data[2];
            nameIndex = headerSize;
            // The header, Name INDEX, Top DICT INDEX and String INDEX are consecutive, so each
            // start is found by skipping the one before it with IndexEnd. Data shorter than these
            // structures makes an array access throw.
            topIndex = IndexEnd(nameIndex);
            stringIndex = IndexEnd(topIndex);
            // Only the first item of the Top DICT INDEX is parsed; item[0] and item[1] are its
            // absolute start and end.
            int[] item = IndexItems(topIndex)[0];
            top = ParseDict(item[0], item[1]);
        }

        /// <summary> The font is CID-keyed (its Top DICT has the ROS operator). </summary>
        internal bool IsCid
        {
            get { return Find(top, 1230) != null; }
        }

        #region INDEX and DICT

        /// <summary>
        /// Returns the position just past an INDEX. An empty INDEX is only its 2-byte count.
        /// Otherwise positions are base + offset, where base lies one byte before the data because
        /// CFF offsets count from 1. The last offset marks the end of the data. Example: count 2,
        /// offSize 1, offsets 1, 4, 9 give base p+3+3-1 = p+5, so the data spans p+6 to p+14 and
        /// p+14 is returned.
        /// </summary>
        private int IndexEnd(int p)
        {
            int count = FontFile.U16(data, p);
            if (count == 0)
            {
                return p + 2;
            }
            int offSize = data[p + 2];
            int last = ReadOffset(p + 3 + count * offSize, offSize);
            return p + 3 + (count + 1) * offSize - 1 + last;
        }

        /// <summary>
        /// Reads a big-endian offset that is size bytes wide.
        /// </summary>
        private int ReadOffset(int p, int size)
        {
            int v = 0;
            for (int i = 0; i < size; i++)
            {
                v = (v << 8) | data[p + i];
            }
            return v;
        }

        /// <summary>
        /// Lists each item of an INDEX as {start, end} absolute positions, with end exclusive,
        /// using the same 1-based base as IndexEnd. An empty INDEX gives an empty list. With
        /// offsets 1, 4, 9 and base p+5, the items are {p+6, p+9} and {p+9, p+14}.
        /// </summary>
        private List<int[]> IndexItems(int p)
        {
            List<int[]> items = new List<int[]>();
            int count = FontFile.U16(data, p);
            if (count == 0)
            {
                return items;
            }
            int offSize = data[p + 2];
            int baseOffset = p + 3 + (count + 1) * offSize - 1;
            int previous = ReadOffset(p + 3, offSize);
            for (int i = 1; i <= count; i++)
            {
                int next = ReadOffset(p + 3 + i * offSize, offSize);
                items.Add(new int[] { baseOffset + previous, baseOffset + next });
                previous = next;
            }
            return items;
        }

        /// <summary>
        /// Splits a DICT into entries: operand bytes accumulate until an operator byte (0 to 21)
        /// ends the entry. Byte 12 is an escape, and the two-byte operator is stored as 1200 plus
        /// its second byte, so 12 30 becomes 1230. Bytes that are neither operators nor operand
        /// encodings are stepped over one at a time.
        /// </summary>
        private List<Entry> ParseDict(int start, int end)
        {
            List<Entry> entries = new List<Entry>();
            Entry current = new Entry();
            int operandStart = start;
            int p = start;
            while (p < end)
            {
                int b0 = data[p];
                if (b0 <= 21)
                {
                    int opStart = p;
                    current.Op = b0 == 12 ? 1200 + data[p + 1] : b0;
                    p += b0 == 12 ? 2 : 1;
                    // Raw spans from the end of the previous operator to this one, so it holds
                    // every operand of this entry in its original encoding.
                    current.Raw = new byte[opStart - operandStart];
                    Array.Copy(data, operandStart, current.Raw, 0, current.Raw.Length);
                    entries.Add(current);
                    current = new Entry();
                    operandStart = p;
                }
                else if (b0 == 28)
                {
                    // Operand 28: a signed 16-bit big-endian integer.
                    current.Values.Add((short)((data[p + 1] << 8) | data[p + 2]));
                    p += 3;
                }
                else if (b0 == 29)
                {
                    // Operand 29: a signed 32-bit big-endian integer.
                    current.Values.Add((data[p + 1] << 24) | (data[p + 2] << 16) | (data[p + 3] << 8) | data[p + 4]);
                    p += 5;
                }
                else if (b0 == 30)
                {
                    // Operand 30: a real number packed two nibbles per byte. The digits, decimal
                    // point, exponent markers and minus sign are rebuilt as text; nibble 0xd adds
                    // nothing and nibble 0xf ends the number.
                    string text = "";
                    p++;
                    bool done = false;
                    while (!done && p < end)
                    {
                        int b = data[p++];
                        foreach (int nibble in new[] { b >> 4, b & 0xf })
                        {
                            if (done)
                            {
                                break;
                            }
                            switch (nibble)
                            {
                                case 0xa: text += "."; break;
                                case 0xb: text += "E"; break;
                                case 0xc: text += "E-"; break;
                                case 0xe: text += "-"; break;
                                case 0xf: done = true; break;
                                case 0xd: break;
                                default: text += nibble.ToString(); break;
                            }
                        }
                    }
                    double value;
                    // Text that does not parse leaves value at 0, because TryParse sets its out
                    // parameter to 0 on failure.
                    double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
                    current.Values.Add(value);
                }
                else if (b0 >= 32 && b0 <= 246)
                {
                    // One-byte integer from -107 to 107; byte 139 encodes 0.
                    current.Values.Add(b0 - 139);
                    p++;
                }
                else if (b0 >= 247 && b0 <= 250)
                {
                    // Two-byte positive integer from 108 to 1131: bytes 247, 0 give 108, and bytes
                    // 250, 255 give 1131.
                    current.Values.Add((b0 - 247) * 256 + data[p + 1] + 108);
                    p += 2;
                }
                else if (b0 >= 251 && b0 <= 254)
                {
                    // Two-byte negative counterpart: bytes 251, 0 give -108.
                    current.Values.Add(-(b0 - 251) * 256 - data[p + 1] - 108);
                    p += 2;
                }
                else
                {
                    p++;
                }
            }
            return entries;
        }

        /// <summary>
        /// Returns the first entry with the operator, or null. Callers that index Values directly
        /// assume the operator is present.
        /// </summary>
        private static Entry Find(List<Entry> dict, int op)
        {
            foreach (Entry entry in dict)
            {
                if (entry.Op == op)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Always uses the 5-byte form (prefix 29 and four big-endian bytes), so an entry's size is
        /// the same for a placeholder 0 and for its real offset.
        /// </summary>
        private static void WriteInt(Stream s, int value)
        {
            s.WriteByte(29);
            s.WriteByte((byte)(value >> 24));
            s.WriteByte((byte)(value >> 16));
            s.WriteByte((byte)(value >> 8));
            s.WriteByte((byte)value);
        }

        /// <summary>
        /// Reverses the 1200-plus encoding of ParseDict into the escape byte 12 followed by the
        /// second byte.
        /// </summary>
        private static void WriteOp(Stream s, int op)
        {
            if (op >= 1200)
            {
                s.WriteByte(12);
                s.WriteByte((byte)(op - 1200));
            }
            else
            {
                s.WriteByte((byte)op);
            }
        }

        /// <summary>
        /// Writes a DICT: the entries in replace get new integer operands (5-byte form, so the
        /// size does not depend on the values), the others are copied as they are.
        /// </summary>
        private static byte[] WriteDict(List<Entry> dict, Dictionary<int, int[]> replace)
        {
            MemoryStream s = new MemoryStream();
            foreach (Entry entry in dict)
            {
                // A replaced entry is dropped from its place and written after all the copied
                // entries, in the order the replace dictionary enumerates.
                if (replace.ContainsKey(entry.Op))
                {
                    continue;
                }
                s.Write(entry.Raw, 0, entry.Raw.Length);
                WriteOp(s, entry.Op);
            }
            foreach (KeyValuePair<int, int[]> pair in replace)
            {
                foreach (int value in pair.Value)
                {
                    WriteInt(s, value);
                }
                WriteOp(s, pair.Key);
            }
            return s.ToArray();
        }

        /// <summary>
        /// Builds an INDEX from the items. The offset size is the smallest that holds the last
        /// offset, which is the total length plus 1. Example: items of 100 and 200 bytes give a
        /// total of 301, offSize 2, and offsets 1, 101, 301.
        /// </summary>
        private static byte[] WriteIndex(List<byte[]> items)
        {
            MemoryStream s = new MemoryStream();
            s.WriteByte((byte)(items.Count >> 8));
            s.WriteByte((byte)items.Count);
            // An empty INDEX is only its two count bytes, which matches what IndexEnd and
            // IndexItems read for count 0.
            if (items.Count == 0)
            {
                return s.ToArray();
            }
            long total = 1;
            foreach (byte[] item in items)
            {
                total += item.Length;
            }
            int offSize = total < 0x100 ? 1 : total < 0x10000 ? 2 : total < 0x1000000 ? 3 : 4;
            s.WriteByte((byte)offSize);
            long offset = 1;
            // Writes count + 1 offsets; the last one marks the end of the last item.
            for (int i = 0; i <= items.Count; i++)
            {
                for (int b = offSize - 1; b >= 0; b--)
                {
                    s.WriteByte((byte)(offset >> (8 * b)));
                }
                if (i < items.Count)
                {
                    offset += items[i].Length;
                }
            }
            foreach (byte[] item in items)
            {
                s.Write(item, 0, item.Length);
            }
            return s.ToArray();
        }

        /// <summary>
        /// Copies data from start up to, but not including, end into a new array.
        /// </summary>
        private byte[] Slice(int start, int end)
        {
            byte[] part = new byte[end - start];
            Array.Copy(data, start, part, 0, part.Length);
            return part;
        }

        #endregion

        #region charset and FDSelect

        /// <summary>
        /// The CID (or SID) of each glyph, from the charset.
        /// </summary>
        internal int[] ReadCharset()
        {
            // The glyph count is the count of the CharStrings INDEX.
            int count = FontFile.U16(data, (int)Find(top, 17).Values[0]);
            int[] map = new int[count];
            Entry charset = Find(top, 15);
            int p = charset == null ? 0 : (int)charset.Values[0];
            // Charset offsets 0 to 2 stand for predefined charsets; for those, every glyph maps to
            // its own number.
            if (p <= 2)
            {
                for (int g = 0; g < count; g++)
                {
                    map[g] = g;
                }
                return map;
            }
            // Glyph 0 is not listed in a charset and keeps entry 0. Format 0 gives one 2-byte code
            // per glyph. Formats 1 and 2 give ranges made of a first code and a count of further
            // codes, where the count is 1 or 2 bytes wide. So a range with first 100 and left 2
            // covers codes 100, 101 and 102.
            int format = data[p++];
            int glyph = 1;
            while (glyph < count)
            {
                if (format == 0)
                {
                    map[glyph++] = FontFile.U16(data, p);
                    p += 2;
                }
                else
                {
                    int first = FontFile.U16(data, p);
                    int left = format == 1 ? data[p + 2] : FontFile.U16(data, p + 2);
                    p += format == 1 ? 3 : 4;
                    // The glyph < count test stops a range that runs past the last glyph.
                    for (int i = 0; i <= left && glyph < count; i++)
                    {
                        map[glyph++] = first + i;
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Byte length of a charset in formats 0 to 2, walked like ReadCharset but without storing
        /// any codes. Build uses it to copy the charset of a name-keyed font unchanged.
        /// </summary>
        private int CharsetLength(int p, int count)
        {
            int start = p;
            int format = data[p++];
            int glyph = 1;
            while (glyph < count)
            {
                if (format == 0)
                {
                    glyph++;
                    p += 2;
                }
                else
                {
                    int left = format == 1 ? data[p + 2] : FontFile.U16(data, p + 2);
                    p += format == 1 ? 3 : 4;
                    glyph += left + 1;
                }
            }
            return p - start;
        }

        /// <summary>
        /// Font DICT number of each glyph. Format 0 is one byte per glyph. Any other format byte is
        /// read as ranges: a 2-byte range count, then 3-byte records of first glyph and Font DICT.
        /// Each range ends where the next record's first glyph begins, and the last one ends at the
        /// trailing sentinel. Glyphs that no range covers stay 0.
        /// </summary>
        private int[] ReadFdSelect(int p, int count)
        {
            int[] map = new int[count];
            int format = data[p];
            if (format == 0)
            {
                for (int g = 0; g < count; g++)
                {
                    map[g] = data[p + 1 + g];
                }
                return map;
            }
            int ranges = FontFile.U16(data, p + 1);
            for (int r = 0; r < ranges; r++)
            {
                int first = FontFile.U16(data, p + 3 + r * 3);
                int fd = data[p + 5 + r * 3];
                int next = FontFile.U16(data, p + 6 + r * 3);
                for (int g = first; g < next && g < count; g++)
                {
                    map[g] = fd;
                }
            }
            return map;
        }

        #endregion

        #region charstrings

        /// <summary>
        /// Subroutine number bias, taken from the count of subroutines. With 500 subroutines the
        /// bias is 107, so operand -107 calls subroutine 0.
        /// </summary>
        private static int Bias(int count)
        {
            return count < 1240 ? 107 : count < 33900 ? 1131 : 32768;
        }

        /// <summary>
        /// Walks a Type 2 charstring to mark the subroutines it calls. Stem hints are counted,
        /// because the hintmask operator is followed by one bit per stem.
        /// </summary>
        private bool Scan(int p, int end, List<double> stack, ref int stems, List<int[]> locals, bool[] usedLocal,
            List<int[]> globals, bool[] usedGlobal, int depth)
        {
            while (p < end)
            {
                int b0 = data[p];
                // Operands are encoded as in DICTs, except that 255 introduces a 16.16 fixed-point
                // number and 29 is an operator here.
                if (b0 == 28)
                {
                    stack.Add((short)((data[p + 1] << 8) | data[p + 2]));
                    p += 3;
                }
                else if (b0 >= 32 && b0 <= 246)
                {
                    stack.Add(b0 - 139);
                    p++;
                }
                else if (b0 >= 247 && b0 <= 250)
                {
                    stack.Add((b0 - 247) * 256 + data[p + 1] + 108);
                    p += 2;
                }
                else if (b0 >= 251 && b0 <= 254)
                {
                    stack.Add(-(b0 - 251) * 256 - data[p + 1] - 108);
                    p += 2;
                }
                else if (b0 == 255)
                {
                    stack.Add(((data[p + 1] << 24) | (data[p + 2] << 16) | (data[p + 3] << 8) | data[p + 4]) / 65536.0);
                    p += 5;
                }
                else
                {
                    switch (b0)
                    {
                        // Stem operators: each pair of operands is one stem. An odd extra operand
                        // (the width) is dropped by the integer division.
                        case 1:
                        case 3:
                        case 18:
                        case 23:
                            stems += stack.Count / 2;
                            stack.Clear();
                            p++;
                            break;
                        // hintmask and cntrmask take any pending operands as further stems. They
                        // are followed by one mask bit per stem, rounded up to whole bytes, so 10
                        // stems skip 2 mask bytes.
                        case 19:
                        case 20:
                            stems += stack.Count / 2;
                            stack.Clear();
                            p += 1 + (stems + 7) / 8;
                            break;
                        case 10:
                        case 29:
                            {
                                // callsubr (10) uses the local subroutines of this glyph's Private
                                // DICT, and callgsubr (29) uses the global ones. The biased number
                                // is on top of the stack. The rest of the stack is kept, so
                                // arguments left for the subroutine stay on it. Beyond depth 10,
                                // calls are no longer followed.
                                List<int[]> subrs = b0 == 10 ? locals : globals;
                                bool[] used = b0 == 10 ? usedLocal : usedGlobal;
                                p++;
                                if (stack.Count == 0 || subrs == null || depth > 10)
                                {
                                    break;
                                }
                                int index = (int)stack[stack.Count - 1] + Bias(subrs.Count);
                                stack.RemoveAt(stack.Count - 1);
                                if (index < 0 || index >= subrs.Count)
                                {
                                    break;
                                }
                                used[index] = true;
                                // true means endchar was reached inside the subroutine. That ends
                                // the whole glyph, so it is passed up to every caller.
                                if (Scan(subrs[index][0], subrs[index][1], stack, ref stems, locals, usedLocal, globals, usedGlobal, depth + 1))
                                {
                                    return true;
                                }
                            }
                            break;
                        // return ends only the current subroutine and resumes the caller.
                        case 11:
                            return false;
                        case 14:
                            return true;
                        // Other escaped two-byte operators only clear the stack.
                        case 12:
                            stack.Clear();
                            p += 2;
                            break;
                        default:
                            stack.Clear();
                            p++;
                            break;
                    }
                }
            }
            // Running off the end without endchar is treated like a return.
            return false;
        }

        /// <summary>
        /// Keeps one item per original subroutine, so the count, and with it Bias, stays what the
        /// kept charstrings expect.
        /// </summary>
        private List<byte[]> SubsetSubrs(List<int[]> subrs, bool[] used)
        {
            List<byte[]> items = new List<byte[]>();
            for (int i = 0; i < subrs.Count; i++)
            {
                // An emptied subroutine only returns.
                items.Add(used[i] ? Slice(subrs[i][0], subrs[i][1]) : new byte[] { 11 });
            }
            return items;
        }

        #endregion

        /// <summary>
        /// Writes the subset holding the given glyphs (glyph 0 included by the caller).
        /// </summary>
        internal byte[] Build(SortedSet<int> used)
        {
            // Top DICT offsets (CharStrings, FDArray, FDSelect, Private) are absolute within the
            // table.
            int charStrings = (int)Find(top, 17).Values[0];
            List<int[]> glyphs = IndexItems(charStrings);
            // The Global Subr INDEX follows the String INDEX.
            int globalIndex = IndexEnd(stringIndex);
            List<int[]> globals = IndexItems(globalIndex);
            bool[] usedGlobal = new bool[globals.Count];

            // Private DICTs with their local subroutines: one per Font DICT, or the single one.
            List<List<Entry>> fontDicts = new List<List<Entry>>();
            List<List<Entry>> privates = new List<List<Entry>>();
            List<List<int[]>> locals = new List<List<int[]>>();
            // In a name-keyed font every glyph stays with Font DICT 0.
            int[] fdOf = new int[glyphs.Count];
            if (IsCid)
            {
                // A CID-keyed font has an FDArray INDEX of Font DICTs, each with its own Private
                // DICT, and an FDSelect that picks one of them per glyph.
                foreach (int[] item in IndexItems((int)Find(top, 1236).Values[0]))
                {
                    fontDicts.Add(ParseDict(item[0], item[1]));
                }
                fdOf = ReadFdSelect((int)Find(top, 1237).Values[0], glyphs.Count);
            }
            else
            {
                fontDicts.Add(top);
            }
            foreach (List<Entry> fontDict in fontDicts)
            {
                Entry priv = Find(fontDict, 18);
                List<Entry> privateDict = new List<Entry>();
                List<int[]> subrs = null;
                // The Private operator gives the size and then the offset. The Subrs operand
                // inside the Private DICT counts from the Private DICT's start, not from the
                // table's start.
                if (priv != null && priv.Values.Count >= 2)
                {
                    int size = (int)priv.Values[0];
                    int start = (int)priv.Values[1];
                    privateDict = ParseDict(start, start + size);
                    Entry local = Find(privateDict, 19);
                    if (local != null)
                    {
                        subrs = IndexItems(start + (int)local.Values[0]);
                    }
                }
                privates.Add(privateDict);
                locals.Add(subrs);
            }
            List<bool[]> usedLocals = new List<bool[]>();
            foreach (List<int[]> subrs in locals)
            {
                // null where a Private DICT has no local subroutines; Scan then ignores callsubr
                // for glyphs of that Font DICT.
                usedLocals.Add(subrs == null ? null : new bool[subrs.Count]);
            }

            List<int> kept = new List<int>();
            // used is sorted, so kept lists glyphs in ascending order; that becomes the new glyph
            // order of a CID-keyed subset. Numbers past the last glyph are dropped.
            foreach (int g in used)
            {
                if (g < glyphs.Count)
                {
                    kept.Add(g);
                    // A Font DICT number outside the FDArray falls back to 0.
                    int fd = fdOf[g] < fontDicts.Count ? fdOf[g] : 0;
                    int stems = 0;
                    Scan(glyphs[g][0], glyphs[g][1], new List<double>(), ref stems, locals[fd], usedLocals[fd], globals, usedGlobal, 0);
                }
            }

            // The header, Name INDEX and String INDEX are copied unchanged. Header byte 3, the
            // absolute offset size, becomes 4.
            byte[] header = Slice(0, headerSize);
            header[3] = 4;
            byte[] names = Slice(nameIndex, topIndex);
            byte[] strings = Slice(stringIndex, globalIndex);
            byte[] globalSubrs = WriteIndex(SubsetSubrs(globals, usedGlobal));

            List<byte[]> blocks = new List<byte[]>();
            Dictionary<int, int[]> replace = new Dictionary<int, int[]>();
            if (IsCid)
            {
                int[] charset = ReadCharset();
                // The new charset is format 0 (the leading 0 byte) and lists the CID of each kept
                // glyph except glyph 0. The new FDSelect is format 0 with one Font DICT byte per
                // kept glyph. Glyphs are renumbered 0, 1, 2… in kept order while their CIDs stay,
                // so a kept glyph 500 with CID 1200 becomes glyph 1 and is still selected by CID
                // 1200.
                MemoryStream charsetData = new MemoryStream();
                charsetData.WriteByte(0);
                MemoryStream fdSelect = new MemoryStream();
                fdSelect.WriteByte(0);
                List<byte[]> charStringItems = new List<byte[]>();
                foreach (int g in kept)
                {
                    if (g != 0)
                    {
                        charsetData.WriteByte((byte)(charset[g] >> 8));
                        charsetData.WriteByte((byte)charset[g]);
                    }
                    fdSelect.WriteByte((byte)fdOf[g]);
                    charStringItems.Add(Slice(glyphs[g][0], glyphs[g][1]));
                }
                blocks.Add(charsetData.ToArray());
                blocks.Add(fdSelect.ToArray());
                blocks.Add(WriteIndex(charStringItems));
                // Placeholders already in the final 5-byte size, so the Top DICT can be measured
                // before the offsets are known.
                replace[15] = new int[1];
                replace[1237] = new int[1];
                replace[17] = new int[1];
                replace[1236] = new int[1];
            }
            else
            {
                List<byte[]> charStringItems = new List<byte[]>();
                for (int g = 0; g < glyphs.Count; g++)
                {
                    // Unused glyphs keep their number and become empty (endchar).
                    charStringItems.Add(used.Contains(g) ? Slice(glyphs[g][0], glyphs[g][1]) : new byte[] { 14 });
                }
                Entry charset = Find(top, 15);
                int charsetOffset = charset == null ? 0 : (int)charset.Values[0];
                // Only a charset stored in the table (offset above 2) is copied. A predefined
                // charset keeps its Top DICT value, and its empty block takes no space.
                blocks.Add(charsetOffset > 2 ? Slice(charsetOffset, charsetOffset + CharsetLength(charsetOffset, glyphs.Count)) : new byte[0]);
                Entry encoding = Find(top, 16);
                int encodingOffset = encoding == null ? 0 : (int)encoding.Values[0];
                byte[] encodingData = new byte[0];
                // Encoding offsets 0 and 1 are predefined encodings with nothing to copy. Format 0
                // is 2 bytes plus one code per glyph, and format 1 is 2 bytes plus 2 per range.
                // The high bit adds a supplement: a count byte and 3 bytes per entry. Example:
                // format 0x80 with 3 codes and 2 supplements is 5 + 1 + 6 = 12 bytes.
                if (encodingOffset > 1)
                {
                    int format = data[encodingOffset];
                    int length = (format & 0x7f) == 0 ? 2 + data[encodingOffset + 1] : 2 + 2 * data[encodingOffset + 1];
                    if ((format & 0x80) != 0)
                    {
                        length += 1 + 3 * data[encodingOffset + length];
                    }
                    encodingData = Slice(encodingOffset, encodingOffset + length);
                }
                blocks.Add(encodingData);
                blocks.Add(WriteIndex(charStringItems));
                replace[17] = new int[1];
                if (charsetOffset > 2)
                {
                    replace[15] = new int[1];
                }
                if (encodingOffset > 1)
                {
                    replace[16] = new int[1];
                }
                // The Private entry holds a size and an offset, so it gets two placeholders.
                replace[18] = new int[2];
            }

            // Private DICTs and their subroutines, written after the Font DICTs.
            List<byte[]> privateData = new List<byte[]>();
            List<byte[]> localData = new List<byte[]>();
            // Each Private DICT is written twice. The first pass, with a zero Subrs placeholder,
            // gives its size. The second sets Subrs to that size, because the local subroutines
            // are placed directly after the Private DICT and their offset counts from its start.
            for (int i = 0; i < privates.Count; i++)
            {
                byte[] subrs = locals[i] == null ? null : WriteIndex(SubsetSubrs(locals[i], usedLocals[i]));
                Dictionary<int, int[]> privateReplace = new Dictionary<int, int[]>();
                if (subrs != null)
                {
                    privateReplace[19] = new int[1];
                }
                int size = WriteDict(privates[i], privateReplace).Length;
                if (subrs != null)
                {
                    privateReplace[19] = new int[] { size };
                }
                privateData.Add(WriteDict(privates[i], privateReplace));
                localData.Add(subrs ?? new byte[0]);
            }

            // The Top DICT has a fixed size, so the offsets can be worked out before writing it.
            byte[] topDict = WriteIndex(new List<byte[]> { WriteDict(top, replace) });
            // position runs through the output in writing order; the blocks come straight after
            // the global subroutines.
            int position = header.Length + names.Length + topDict.Length + strings.Length + globalSubrs.Length;
            int[] blockOffsets = new int[blocks.Count];
            for (int i = 0; i < blocks.Count; i++)
            {
                blockOffsets[i] = position;
                position += blocks[i].Length;
            }
            byte[] fontDictIndex = null;
            int[] privateOffsets = new int[privates.Count];
            if (IsCid)
            {
                // Font DICTs are first sized with zero Private placeholders to find where the
                // Private DICTs start. They are then written again with each Private DICT's size
                // and absolute offset; the 5-byte operands keep both versions the same length.
                List<byte[]> sizing = new List<byte[]>();
                foreach (List<Entry> fontDict in fontDicts)
                {
                    sizing.Add(WriteDict(fontDict, new Dictionary<int, int[]> { { 18, new int[2] } }));
                }
                int fdArrayOffset = position;
                position += WriteIndex(sizing).Length;
                for (int i = 0; i < privates.Count; i++)
                {
                    privateOffsets[i] = position;
                    position += privateData[i].Length + localData[i].Length;
                }
                List<byte[]> items = new List<byte[]>();
                for (int i = 0; i < fontDicts.Count; i++)
                {
                    items.Add(WriteDict(fontDicts[i], new Dictionary<int, int[]> { { 18, new int[] { privateData[i].Length, privateOffsets[i] } } }));
                }
                fontDictIndex = WriteIndex(items);
                // For a CID-keyed font the blocks are the charset, FDSelect and CharStrings, in
                // that order.
                replace[15] = new int[] { blockOffsets[0] };
                replace[1237] = new int[] { blockOffsets[1] };
                replace[17] = new int[] { blockOffsets[2] };
                replace[1236] = new int[] { fdArrayOffset };
            }
            else
            {
                // A name-keyed font has one Private DICT, placed right after the blocks. Its
                // blocks are the charset, encoding and CharStrings, and only the offsets the Top
                // DICT already had are replaced.
                privateOffsets[0] = position;
                if (replace.ContainsKey(15))
                {
                    replace[15] = new int[] { blockOffsets[0] };
                }
                if (replace.ContainsKey(16))
                {
                    replace[16] = new int[] { blockOffsets[1] };
                }
                replace[17] = new int[] { blockOffsets[2] };
                replace[18] = new int[] { privateData[0].Length, privateOffsets[0] };
            }
            // Rewritten with the real offsets. Its length equals the measured one, so the offsets
            // computed from that length stay valid.
            topDict = WriteIndex(new List<byte[]> { WriteDict(top, replace) });

            MemoryStream output = new MemoryStream();
            // The writing order must match the order in which position was advanced above.
            foreach (byte[] part in new[] { header, names, topDict, strings, globalSubrs })
            {
                output.Write(part, 0, part.Length);
            }
            foreach (byte[] block in blocks)
            {
                output.Write(block, 0, block.Length);
            }
            if (fontDictIndex != null)
            {
                output.Write(fontDictIndex, 0, fontDictIndex.Length);
            }
            for (int i = 0; i < privates.Count; i++)
            {
                output.Write(privateData[i], 0, privateData[i].Length);
                output.Write(localData[i], 0, localData[i].Length);
            }
            return output.ToArray();
        }
    }
}
