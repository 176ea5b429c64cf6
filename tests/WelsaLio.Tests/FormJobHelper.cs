using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using WelsaLio.Send;
using WelsaLio.SyretoService;
using WelsaLio.SyretoWsv;
using Xunit;

// One WinForms program and one service stand-in at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelsaLio.Tests.FormJobs
{
    /// <summary>The service stand-in on a free loopback port, its data file in a fresh folder; the program's URL setting points at it.</summary>
    internal sealed class StandIn : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "WelsaLio-" + Guid.NewGuid().ToString("N"));
        readonly SyretoHost host;

        /// <summary>data null: the stand-in writes its seed.</summary>
        public StandIn(XElement data = null)
        {
            Directory.CreateDirectory(Dir);
            // Without data no file exists yet, and SyretoHost.Start writes its seed there.
            if (data != null) data.Save(DataFile);
            // Port 0 lets the system pick a free port, and the listener is stopped again so the
            // host's HttpListener can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = SyretoHost.Start(port, DataFile);
            // This changes the in-memory setting only; nothing is saved to a config file.
            WelsaLio.Send.Properties.Settings.Default["WelsaLio_Send_SyretoWsv_Syreto"] = host.Url;
        }

        public string DataFile => Path.Combine(Dir, "SyretoData.xml");
        public string Xlsx => Path.Combine(Dir, "TD発注データ.xlsx");
        public XElement Data => XElement.Load(DataFile);

        /// <summary>
        /// The store rereads the file on every call, so an edit takes effect on the service's next
        /// request.
        /// </summary>
        public void Edit(Action<XElement> edit)
        {
            var x = Data;
            edit(x);
            x.Save(DataFile);
        }

        /// <summary>A data file of the given rows: Row("dtXlsxTd", "CDHANO=TD1", "MEDIA=CD", ...); orders get SNDFLG false.</summary>
        public static XElement Rows(params XElement[] rows) => new XElement("SyretoData", rows, new XElement("Numbering", new XElement("LASTNO", 0)));

        public static XElement Row(string table, params string[] nameValues)
        {
            // The name is the text before the first '=' and the value is everything after it, so
            // MSINTM=10:00 becomes <MSINTM>10:00</MSINTM>.
            var row = new XElement(table, nameValues.Select(nv => new XElement(nv.Split('=')[0], nv.Substring(nv.IndexOf('=') + 1))));
            // The store's SNDFLG column allows no null and GetXlsxHdData casts it to bool, so
            // every order row needs it.
            if (table == "dtXlsxHd") row.Add(new XElement("SNDFLG", "false"));
            return row;
        }

        public void Dispose()
        {
            host.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The program's form, shown as the program shows it. Click presses a button and answers the modal dialogs it opens
    /// (message boxes by button text, the save dialog by typing a file name, null cancels), recording each in Shown.
    /// </summary>
    internal sealed class RunningForm : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public readonly frmSendMain Form = new frmSendMain(new Auth());
        public readonly List<string> Shown = new List<string>();
        readonly Queue<string> answers = new Queue<string>();
        /// <summary>
        /// A WinForms timer ticks on the UI thread, including inside the modal loops a click opens,
        /// which is how Answer reaches the dialogs.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 50 };
        /// <summary>
        /// Records when each dialog was first answered, so it is answered once and closed if it
        /// lingers.
        /// </summary>
        readonly Dictionary<Form, DateTime> answered = new Dictionary<Form, DateTime>();

        public RunningForm()
        {
            timer.Tick += Answer;
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Walks up the base types, because GetField does not return private fields declared on a
        /// base class.
        /// </summary>
        public static T Get<T>(object o, string field)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Any);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().FullName, field);
        }
        public T Get<T>(string field) => Get<T>(Form, field);

        public string Status => Get<ToolStripStatusLabel>("tsslCnt1").Text;

        /// <summary>The order numbers the grid shows.</summary>
        public string[] Grid => Get<DataGridView>("tdbHd").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
            .Select(r => (string)r.Cells["CDHANO"].Value).ToArray();

        /// <summary>
        /// PerformClick returns only after the handler and every modal dialog it ran, so the timer
        /// runs just for that span; unused answers fail the test.
        /// </summary>
        public void Click(string button, params string[] answers)
        {
            Shown.Clear();
            answered.Clear();
            foreach (var a in answers) this.answers.Enqueue(a);
            timer.Start();
            try { Get<Button>(button).PerformClick(); }
            finally { timer.Stop(); }
            Assert.Empty(this.answers);
        }

        void Answer(object sender, EventArgs e)
        {
            // Works on a copy, because clicking or closing a dialog changes OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                string kind = f.GetType().Name;
                // Only visible message boxes and file dialogs are answered; the program's own
                // forms are left alone.
                if ((kind != "MessageBoxForm" && kind != "DialogForm") || !f.Visible) continue;
                if (answered.ContainsKey(f))
                {
                    // answered but still open: give up on it after a while rather than hang the test run
                    if (DateTime.Now - answered[f] > TimeSpan.FromSeconds(10)) { Shown.Add("(stuck)"); f.Close(); }
                    continue;
                }
                answered[f] = DateTime.Now;
                // Once the queue is empty the answer is null: a message box then finds no matching
                // button and is closed, and a save dialog is cancelled.
                string answer = answers.Count > 0 ? answers.Dequeue() : null;
                if (kind == "MessageBoxForm")
                {
                    Shown.Add(Get<string>(f, "msgbox_text"));
                    // Picks the button whose caption equals the answer, such as Yes or OK.
                    var b = Get<Button[]>(f, "buttons").FirstOrDefault(x => x != null && x.Text == answer);
                    if (b != null) b.PerformClick(); else { Shown.Add("(closed)"); f.Close(); }
                }
                else
                {
                    // The owner field holds the FileDialog; typing the name and pressing its
                    // open/save button accepts it as if entered by hand.
                    var fd = Get<FileDialog>(f, "owner");
                    Shown.Add("[" + fd.Title + "]");
                    if (answer == null) { f.Close(); continue; }
                    Get<ComboBox>(fd, "fileNameComboBox").Text = answer;
                    Get<Button>(fd, "openSaveButton").PerformClick();
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
            if (!Form.IsDisposed) Form.Dispose();
        }
    }

    /// <summary>
    /// A written workbook read back from its parts. A sheet reads as one string per row, cells joined by '|' and trailing
    /// empty cells dropped: text as is, a number as #value, a number with a display format as its date yyyy-MM-dd,
    /// followed by [format] when the cell has one.
    /// </summary>
    internal sealed class Book
    {
        static readonly XNamespace S = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        /// <summary>
        /// Every .xml and .rels entry, keyed by its path in the zip and loaded up front.
        /// </summary>
        readonly Dictionary<string, XElement> parts = new Dictionary<string, XElement>();

        public Book(string path)
        {
            using (var z = ZipFile.OpenRead(path))
                foreach (var e in z.Entries.Where(e => e.FullName.EndsWith(".xml") || e.FullName.EndsWith(".rels")))
                    using (var s = e.Open()) parts[e.FullName] = XElement.Load(s);
        }

        XElement Workbook => parts["xl/workbook.xml"];
        public string[] SheetNames => Workbook.Descendants(S + "sheet").Select(s => (string)s.Attribute("name")).ToArray();
        public int ActiveTab => (int?)Workbook.Descendants(S + "workbookView").Single().Attribute("activeTab") ?? 0;

        /// <summary>
        /// Follows the sheet's r:id to its relationship Target, resolved under xl/; Single throws
        /// when the name is absent.
        /// </summary>
        public XElement Sheet(string name)
        {
            string id = (string)Workbook.Descendants(S + "sheet").Single(s => (string)s.Attribute("name") == name).Attribute(R + "id");
            string target = (string)parts["xl/_rels/workbook.xml.rels"].Elements().Single(r => (string)r.Attribute("Id") == id).Attribute("Target");
            return parts["xl/" + target];
        }

        public string[] Rows(string name)
        {
            // Each shared string joins all of its t runs, so rich text reads as one string.
            var sst = parts.ContainsKey("xl/sharedStrings.xml")
                ? parts["xl/sharedStrings.xml"].Elements(S + "si").Select(si => string.Concat(si.Descendants(S + "t").Select(t => t.Value))).ToArray() : new string[0];
            var styles = parts["xl/styles.xml"];
            // Only custom formats appear as numFmt elements; xfs gives each style index its
            // numFmtId, or 0 when it has none.
            var fmts = styles.Descendants(S + "numFmt").ToDictionary(n => (int)n.Attribute("numFmtId"), n => (string)n.Attribute("formatCode"));
            var xfs = styles.Element(S + "cellXfs").Elements(S + "xf").Select(x => (int?)x.Attribute("numFmtId") ?? 0).ToArray();
            var rows = new List<string>();
            foreach (var row in Sheet(name).Descendants(S + "row"))
            {
                int r = (int)row.Attribute("r");
                while (rows.Count < r) rows.Add("");
                var cells = new List<string>();
                foreach (var c in row.Elements(S + "c"))
                {
                    int col = Column((string)c.Attribute("r"));
                    while (cells.Count <= col) cells.Add("");
                    int numFmt = xfs[(int?)c.Attribute("s") ?? 0];
                    // Style 0 has no format; a built-in id without a numFmt entry shows as #id,
                    // for example #14.
                    string fmt = numFmt == 0 ? "" : fmts.ContainsKey(numFmt) ? fmts[numFmt] : "#" + numFmt;
                    string v = (string)c.Element(S + "v"), t = (string)c.Attribute("t");
                    // A t of s looks up a shared string, any other t keeps v as text, and a
                    // formatted number is read as an OLE date: 45443 becomes 2024-05-31.
                    if (v != null)
                        v = t == "s" ? sst[int.Parse(v)] : t != null ? v
                          : fmt != "" ? DateTime.FromOADate(double.Parse(v, CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd") : "#" + v;
                    // A formatted cell without a value keeps only [format], as the TD sheet's
                    // empty date cell does.
                    cells[col] = v + (fmt == "" ? "" : "[" + fmt + "]");
                }
                rows[r - 1] = string.Join("|", cells).TrimEnd('|');
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Letters are read in base 26 with A as 1, then made zero-based: AJ36 gives 1*26 + 10 =
        /// 36, which is index 35.
        /// </summary>
        static int Column(string cellRef)
        {
            int col = 0;
            foreach (char ch in cellRef.TakeWhile(char.IsLetter)) col = col * 26 + ch - 'A' + 1;
            return col - 1;
        }
    }
}
