/*
 * Holds one workbook color as a bit mask of which attributes are present, plus the value of each
 * attribute. Each Set_ method makes exactly one kind valid and zeroes the rest, while
 * SetFromAttributes can flag several at once from parsed attribute text. IsEqual compares the
 * flags and every value, and CopyTo duplicates into the caller's instance, creating one if it is
 * null. ToXml writes back only the flagged attributes and returns empty text when no flag is set.
 */
using System.Globalization;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 色の定義（auto / indexed / rgb / theme / tint）
    /// validFlgs: 1 indexed, 2 auto, 4 rgb, 8 theme, 16 tint
    /// </summary>
    internal class ColorDefine
    {
        /// <summary>
        /// Bit mask read by ToXml and IsEqual to decide which of the fields below count; 0 means no
        /// color is defined at all.
        /// </summary>
        internal int validFlgs;
        internal bool _auto;
        internal uint indexed;
        internal uint rgb;
        internal uint theme;
        internal double tint;

        /// <summary>
        /// Any nonzero value counts as true, and the mask becomes exactly 2, so ToXml emits only
        /// the auto attribute.
        /// </summary>
        internal void Set_auto(uint value)
        {
            this._auto = value != 0;
            this.validFlgs = 2;
            this.indexed = 0;
            this.rgb = 0;
            this.theme = 0;
            this.tint = 0;
        }

        internal void Set_indexed(uint value)
        {
            this.indexed = value;
            this.validFlgs = 1;
            this._auto = false;
            this.rgb = 0;
            this.theme = 0;
            this.tint = 0;
        }

        internal void Set_rgb(uint value)
        {
            // Only the low 24 bits are kept and any alpha byte is dropped, e.g. 0x80FF0000 is
            // stored as 0xFF0000; ToXml writes FF in the alpha position.
            this.rgb = value & 0xffffff;
            this.validFlgs = 4;
            this._auto = false;
            this.indexed = 0;
            this.theme = 0;
            this.tint = 0;
        }

        /// <summary>
        /// &lt;color&gt; の属性から設定する（無い属性は null）
        /// </summary>
        internal void SetFromAttributes(string auto, string indexed, string rgb, string theme, string tint)
        {
            // Everything is reset first, so an attribute missing from this element cannot survive
            // from an earlier call.
            this.validFlgs = 0;
            this._auto = false;
            this.indexed = 0;
            this.rgb = 0;
            this.theme = 0;
            this.tint = 0;

            if (!string.IsNullOrEmpty(auto))
            {
                // Only "1" or "true" give true; any other non-empty text still sets the flag, with
                // the value false.
                this._auto = auto == "1" || auto == "true";
                this.validFlgs |= 2;
            }
            if (!string.IsNullOrEmpty(indexed))
            {
                // A value that fails to parse leaves indexed at 0, but the flag is still set.
                uint.TryParse(indexed, NumberStyles.Integer, CultureInfo.InvariantCulture, out this.indexed);
                this.validFlgs |= 1;
            }
            if (!string.IsNullOrEmpty(rgb))
            {
                // The alpha byte of an eight-digit string is masked off, matching Set_rgb.
                this.rgb = XlsxShared.hexToUint(rgb) & 0xffffff;
                this.validFlgs |= 4;
            }
            if (!string.IsNullOrEmpty(theme))
            {
                uint.TryParse(theme, NumberStyles.Integer, CultureInfo.InvariantCulture, out this.theme);
                this.validFlgs |= 8;
            }
            if (!string.IsNullOrEmpty(tint))
            {
                // Invariant culture makes a dot the decimal separator whatever the machine locale.
                double.TryParse(tint, NumberStyles.Float, CultureInfo.InvariantCulture, out this.tint);
                this.validFlgs |= 16;
            }
        }

        /// <summary>
        /// Takes the target by ref so that a new instance created for a null target reaches the
        /// caller.
        /// </summary>
        internal void CopyTo(ref ColorDefine s)
        {
            if (s == null)
            {
                s = new ColorDefine();
            }
            s.validFlgs = this.validFlgs;
            s._auto = this._auto;
            s.indexed = this.indexed;
            s.rgb = this.rgb;
            s.theme = this.theme;
            s.tint = this.tint;
        }

        internal bool IsEqual(ColorDefine s)
        {
            if (s == null)
            {
                // A null color equals only one that has no flags set.
                return this.validFlgs == 0;
            }
            if (this.validFlgs != s.validFlgs)
            {
                return false;
            }
            // Compares every field, including unflagged ones; this works because every setter
            // zeroes the fields it does not flag.
            return (this.validFlgs & 2) == (s.validFlgs & 2) && this._auto == s._auto
                && this.indexed == s.indexed && this.rgb == s.rgb
                && this.theme == s.theme && this.tint == s.tint;
        }

        /// <summary>
        /// XML要素の文字列にする（未設定なら空文字）
        /// </summary>
        internal string ToXml(string elementName)
        {
            if (this.validFlgs == 0)
            {
                return "";
            }

            var sb = new System.Text.StringBuilder();
            sb.Append('<').Append(elementName);
            if ((this.validFlgs & 2) != 0)
            {
                sb.Append(" auto=\"").Append(this._auto ? "1" : "0").Append('"');
            }
            if ((this.validFlgs & 1) != 0)
            {
                sb.Append(" indexed=\"").Append(this.indexed.ToString(CultureInfo.InvariantCulture)).Append('"');
            }
            if ((this.validFlgs & 4) != 0)
            {
                // Six uppercase hex digits follow the FF alpha, e.g. rgb 0x00FF00 is written as
                // rgb="FF00FF00".
                sb.Append(" rgb=\"FF").Append((this.rgb & 0xffffff).ToString("X6", CultureInfo.InvariantCulture)).Append('"');
            }
            if ((this.validFlgs & 8) != 0)
            {
                sb.Append(" theme=\"").Append(this.theme.ToString(CultureInfo.InvariantCulture)).Append('"');
            }
            if ((this.validFlgs & 16) != 0)
            {
                // The round-trip format "R" lets a tint that is written and then parsed back come
                // out as the same double.
                sb.Append(" tint=\"").Append(this.tint.ToString("R", CultureInfo.InvariantCulture)).Append('"');
            }
            sb.Append("/>");
            return sb.ToString();
        }
    }
}
