// Stand-in for the ComponentOne True DBGrid control (C1.Win.C1TrueDBGrid), which no package registry
// serves. It holds only the members the form's designer sets; a DataGridView shows the bound rows.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1TrueDBGrid
{
  public class C1TrueDBGrid : DataGridView
  {
    private int rowHeight;

    public C1TrueDBGrid()
    {
      this.AutoGenerateColumns = true;
      this.AllowUserToAddRows = false;
      this.AllowUserToDeleteRows = false;
      this.RowHeadersVisible = false;
      this.DataBindingComplete += (s, e) => ApplyRowHeight();
      this.CellPainting += PaintCellText;
    }

    /// <summary>False makes the grid read-only.</summary>
    public bool AllowUpdate
    {
      get { return !this.ReadOnly; }
      set { this.ReadOnly = !value; }
    }

    /// <summary>True shades every other row.</summary>
    public bool AlternatingRows
    {
      get { return this.AlternatingRowsDefaultCellStyle.BackColor == Color.AliceBlue; }
      set { this.AlternatingRowsDefaultCellStyle.BackColor = value ? Color.AliceBlue : Color.Empty; }
    }

    /// <summary>Height of the column caption row.</summary>
    public int CaptionHeight
    {
      get { return this.ColumnHeadersHeight; }
      set { this.ColumnHeadersHeight = value; }
    }

    /// <summary>Height of each data row.</summary>
    public int RowHeight
    {
      get { return this.rowHeight; }
      set { this.rowHeight = value; ApplyRowHeight(); }
    }

    public string GroupByCaption { get; set; }

    public List<Image> Images { get; } = new List<Image>();

    public PreviewInfo PreviewInfo { get; } = new PreviewInfo();

    public PrintInfo PrintInfo { get; } = new PrintInfo();

    /// <summary>The grid's saved layout; the stand-in keeps it as given.</summary>
    public string PropBag { get; set; }

    public bool UseCompatibleTextRendering { get; set; }

    /// <summary>
    /// Mono's cells leave out a line of text that does not fit their height in full, as Japanese text
    /// (drawn with a CJK fallback font) does in the form's 18-pixel rows; the text is drawn here instead.
    /// </summary>
    private void PaintCellText(object sender, DataGridViewCellPaintingEventArgs e)
    {
      if (e.RowIndex < 0 || e.FormattedValue == null) return;
      e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
      bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
      TextRenderer.DrawText(e.Graphics, e.FormattedValue.ToString(), e.CellStyle.Font, e.CellBounds,
        selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
      e.Handled = true;
    }

    private void ApplyRowHeight()
    {
      if (this.rowHeight <= 0) return;
      this.RowTemplate.Height = this.rowHeight;
      foreach (DataGridViewRow row in this.Rows) row.Height = this.rowHeight;
    }
  }

  public class PreviewInfo
  {
    public string Caption { get; set; }
    public Point Location { get; set; }
    public Size Size { get; set; }
    public double ZoomFactor { get; set; }
  }

  public class PrintInfo
  {
    public enum MeasurementDeviceEnum { Screen, Printer }

    public MeasurementDeviceEnum MeasurementDevice { get; set; }
    public string MeasurementPrinterName { get; set; }
  }
}
