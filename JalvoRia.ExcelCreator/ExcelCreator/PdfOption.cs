using System.ComponentModel;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Operation utility of PDF creation
    /// </summary>
    public class PdfOption
    {
        /// <summary>
        /// Every option forwards to this component and none is stored here, so settings made
        /// through one PdfOption are visible through any other wrapper on the same component.
        /// </summary>
        private Creator parentComponent;

        /// <summary>
        /// The parent is stored without a null check; a null parent only fails later, with a
        /// NullReferenceException on the first property access.
        /// </summary>
        public PdfOption(Creator parent)
        {
            this.parentComponent = parent;
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            // The metadata properties are write-only, so callers cannot read back what they set
            // through this class.
            set
            {
                this.parentComponent.PdfTitle = value;
            }
        }

        /// <summary>
        /// Author name
        /// </summary>
        public string Author
        {
            set
            {
                this.parentComponent.PdfAuthor = value;
            }
        }

        /// <summary>
        /// Subject
        /// </summary>
        public string Subject
        {
            set
            {
                this.parentComponent.PdfSubject = value;
            }
        }

        /// <summary>
        /// Creator application
        /// </summary>
        public string Application
        {
            set
            {
                this.parentComponent.PdfApplication = value;
            }
        }

        /// <summary>
        /// Producer
        /// </summary>
        public string Producer
        {
            set
            {
                this.parentComponent.PdfProducer = value;
            }
        }

        /// <summary>
        /// ImageType
        /// </summary>
        public ImageType ImageType
        {
            set
            {
                this.parentComponent.PdfImageType = value;
            }
        }

        /// <summary>
        /// Fonts for embedding
        /// </summary>
        public string[] EmbedFonts
        {
            set
            {
                this.parentComponent.PdfEmbedFonts = value;
            }
        }

        /// <summary>
        /// Image quality
        /// </summary>
        public int Quality
        {
            // The value goes to the component as given, with no range check in this class.
            set
            {
                this.parentComponent.PdfQuality = value;
            }
        }

        /// <summary>
        /// Quality for patterns
        /// </summary>
        public int PatternQuality
        {
            set
            {
                this.parentComponent.PdfPatternQuality = value;
            }
        }

        /// <summary>
        /// Whether to replace yen mark
        /// </summary>
        [Browsable(false)]
        public bool IsReplaceYenSign
        {
            set
            {
                this.parentComponent.PdfIsReplaceYenSign = value;
            }
        }

        /// <summary>
        /// Owner password
        /// </summary>
        public string OwnerPassword
        {
            // Passwords are passed through as plain strings; this class neither validates them nor
            // pairs them with EncryptionType.
            set
            {
                this.parentComponent.PdfOwnerPassword = value;
            }
        }

        /// <summary>
        /// User password
        /// </summary>
        public string UserPassword
        {
            set
            {
                this.parentComponent.PdfUserPassword = value;
            }
        }

        /// <summary>
        /// Encryption level
        /// </summary>
        public PdfEncryptionType EncryptionType
        {
            set
            {
                this.parentComponent.PdfEncryptionType = value;
            }
        }

        /// <summary>
        /// Access permission
        /// </summary>
        public PdfPermit Permit
        {
            set
            {
                this.parentComponent.PdfPermit = value;
            }
        }

        /// <summary>
        /// EUDC files and font type
        /// </summary>
        /// <remarks>
        /// Set an array including these
        /// </remarks>
        public string[][] EUDCFiles
        {
            // Each inner array pairs an EUDC file with its font type, and the outer array holds
            // one such pair per file; the value is handed over unchanged, with no length check
            // here.
            set
            {
                this.parentComponent.PdfEUDCFiles = value;
            }
        }

        /// <summary>
        /// Whether to apply old font styles
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsRegacyFontStyle
        {
            // Hidden from IntelliSense by EditorBrowsableState.Never, but still a public member
            // that callers can set.
            set
            {
                this.parentComponent.PdfIsRegacyFontStyle = value;
            }
        }
        
        /// <summary>
        /// Whether to apply print areas
        /// </summary>
        public bool ApplyPrintArea
        {
            set
            {
                this.parentComponent.ApplyPrintArea = value;
            }
        }
        
        /// <summary>
        /// Whether to apply print titles
        /// </summary>
        public bool ApplyPrintTitle
        {
            set
            {
                this.parentComponent.ApplyPrintTitle = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid, yet still public and settable from code.
        /// </summary>
        [Browsable(false)]
        public StreamMode StreamMode
        {
            set
            {
                this.parentComponent.PdfStreamMode = value;
            }
        }

        /// <summary>
        /// Whether to renew values of formulas
        /// </summary>
        public bool ReCalcValue
        {
            // Unlike most options here, this one can be read back, and the getter returns the
            // component's current value rather than a copy kept in this class.
            get
            {
                return this.parentComponent.PdfReCalcValue;
            }
            set
            {
                this.parentComponent.PdfReCalcValue = value;
            }
        }

        /// <summary>
        /// Output PDF deleted digital signature image
        /// </summary>
        public bool CreateFileWithoutSignature
        {
            // Readable and writable like ReCalcValue, and it likewise reads the component's own
            // field.
            get { return parentComponent.PdfCreateFileWithoutSignature; }
            set { parentComponent.PdfCreateFileWithoutSignature = value; }
        }

        /// <summary>
        /// PDF digital signature
        /// </summary>
        public PdfSignature Signature
        {
            // Get-only, so the signature object cannot be replaced through this class; callers
            // configure it by changing the instance the component returns.
            get { return this.parentComponent.PdfSignature; }
        }
    }
}
