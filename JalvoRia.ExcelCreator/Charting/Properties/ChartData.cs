/*
 * Describes a chart as a tree of objects that only have public fields: ChartData is the root, with
 * a title, a plot area, a legend, styling and placement numbers. PlotArea holds four Axis fields,
 * an optional data table and a list of Series. Each series lists its data points, and each point
 * can carry its own style, label and marker. Many nodes reuse ChartProperties (a fill plus a line)
 * and TextProperties (fill, line, placement and font), so styling is written the same way at every
 * level. Nothing here sets defaults, creates lists or checks values, so any field may be left null
 * or zero.
 */
namespace JalvoRia.Charting.Properties {
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// Root of the tree; its own chartProperties and textProperties apply to the chart as a whole,
	/// beside the ones each child node holds.
	/// </summary>
	public class ChartData {
		public Properties.ChartTitle chartTitle;
		public Properties.PlotArea plotArea;
		public Properties.Legend legend;
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
		public bool roundedCorners;
		public ChartPosition chartPosition;
		public int resolution;
		public int col;
		public int row;
		public int width;
		public int height;
		public int offsetX;
		public int offsetY;
	}

	public class ChartTitle {
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
		public string text;
	}

	public class DataTable {
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
	}

	public class PlotArea {
		public Properties.DataTable dataTable;
		/// <summary>
		/// All four fields are typed as the base Axis, so a CategoryAxis, DateAxis or ValueAxis can
		/// be stored in any of them and must be cast back to reach its extra fields.
		/// </summary>
		public Properties.Axis axisX;
		public Properties.Axis axisY;
		public Properties.Axis axisX2;
		public Properties.Axis axisY2;
		public System.Collections.Generic.List<Properties.Series> series;
		public Properties.ChartProperties chartProperties;
	}

	public class Axis {
		public Properties.AxisLabel axisLabel;
		public Properties.GridLine axisMinorGrid;
		public Properties.GridLine axisMajorGrid;
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
		public Properties.Crosses crosses;
		public double crossingValue;
		public Properties.Orientation orientation;
		public Properties.TickMark majorTickMark;
		public Properties.TickMark minorTickMark;
		public Properties.TickLabelPosition tickLabelPosition;
		public Properties.NumberFormat numberFormat;
	}

	/// <summary>
	/// The skip counts are uint, so they cannot be negative.
	/// </summary>
	public class CategoryAxis : Properties.Axis {
		public Properties.CrossBetween crossBetween;
		public uint tickMarkSkip;
		public uint tickLabelSkip;
		public int labelOffset;
	}

	public class DateAxis : Properties.Axis {
		public double minimum;
		public double maximum;
		public double majorUnit;
		public Properties.TimeUnit majorTimeUnit;
		public double minorUnit;
		public Properties.TimeUnit minorTimeUnit;
		public Properties.TimeUnit baseTimeUnit;
		public Properties.CrossBetween crossBetween;
	}

	/// <summary>
	/// A display unit can come from the BuiltInUnit value or from the customDisplayUnit number;
	/// nothing in this class chooses between them.
	/// </summary>
	public class ValueAxis : Properties.Axis {
		public double minimum;
		public double maximum;
		public double majorUnit;
		public double minorUnit;

		public Properties.BuiltInUnit builtInDisplayUnit;
		public double customDisplayUnit;
		public double logarithmicBase;
	}

	public class AxisLabel {
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
		public string text;
	}

	public class GridLine {
		public Properties.ChartProperties chartProperties;
	}

	public class Legend {
		public System.Collections.Generic.List<Properties.LegendEntry> legendEntries;
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
		public Properties.LegendPosition position;
		public bool overlay;
	}

	public class LegendEntry {
		public Properties.TextProperties textProperties;
	}

	public class Series {
		public Properties.ErrorRange errorRange;
		/// <summary>
		/// Both lists start null unless the caller creates them.
		/// </summary>
		public System.Collections.Generic.List<Properties.ApproximateCurve> approximateCurve;
		public System.Collections.Generic.List<Properties.DataPointValue> dataPointValues;

		public Properties.ChartType chartType;
		public Properties.AxisType axisType;
		public int overlap;
		public int gapWidth;
		public string text;
		public Properties.DataLabel dataLabel;
		public Properties.ChartProperties chartProperties;
		/// <summary>
		/// The same pair of fields also appears on DataPoint, so a single point can carry its own
		/// value next to the series one.
		/// </summary>
		public bool invertIfNegative;
		public System.Drawing.Color invertColor;
	}

	public class DataLabel {
		public Properties.ChartProperties chartProperties;
		public Properties.TextProperties textProperties;
		public Properties.LabelShowType showType;
		public string rangeString;
		public string separator;
		public Properties.DataLabelPosition position;
		public Properties.NumberFormat numberFormat;
		public string text;
	}

	public class ErrorRange {
		public Properties.ChartProperties chartProperties;
	}

	public class ApproximateCurve {
		public Properties.ChartProperties chartProperties;
	}

	public class DataPointValue {
		public double xValue;
		public double yValue;
		/// <summary>
		/// Numeric x and y values sit beside a category string, so one class can hold either kind
		/// of x value.
		/// </summary>
		public string categoryValue;
		/// <summary>
		/// Point-level style and label, held apart from the series-level dataLabel and
		/// chartProperties.
		/// </summary>
		public Properties.DataPoint dataPoint;
		public Properties.DataLabel dataLabel;
	}

	public class DataPoint {
		public Properties.ChartProperties chartProperties;
		public bool invertIfNegative;
		public System.Drawing.Color invertColor;
		public Properties.Marker marker;
	}

	public class Marker {
		public Properties.ChartProperties chartProperties;
		public string symbol;
		public int size;
	}

	public class Fill {
		public System.Drawing.Color color;
	}

	public class Line {
		public System.Drawing.Color color;
		public int width;
		public Properties.CompoundLineType compoundType;
		public Properties.LineDashType dashType;
		public Properties.LineCapType capType;
		public Properties.LineJoinType joinType;
		public Properties.LineEnd headEnd;
		public Properties.LineEnd tailEnd;
	}

	public class Placement {
		public Properties.TextVerticalType verticalType;
		public int rotation;
		public bool shapeAutoFit;
		public bool overflow;
		public System.Drawing.Rectangle margin;
		public bool wrap;
	}

	public class LineEnd {
		public Properties.LineEndType type;
		public Properties.LineEndLength length;
		public Properties.LineEndWidth width;
	}

	public class Font {
		public string latinFontName;
		public string eastAsianFontName;
		/// <summary>
		/// Uses the JalvoRia.Drawing FontStyle, not the System.Drawing one.
		/// </summary>
		public JalvoRia.Drawing.FontStyle style;
		public float size;
		public Properties.TextUnderlineType underlineType;
		public System.Drawing.Color underlineColor;
		public Properties.TextStrikeType strikeType;
		public int baseline;
		public Properties.TextCapsType capsType;
		public bool normalizeHeights;
		public double spacing;
	}

	public class NumberFormat {
		public string formatCode;
		public bool linkedToSource;
	}

	/// <summary>
	/// The fill and line pair reused by most chart elements; either part may be null.
	/// </summary>
	public class ChartProperties {
		public Properties.Fill fill;
		public Properties.Line line;
	}

	/// <summary>
	/// Text styling used by titles, labels, axes, legends and data tables: the same fill and line
	/// as ChartProperties, plus placement and font.
	/// </summary>
	public class TextProperties {
		public Properties.Fill fill;
		public Properties.Line line;
		public Properties.Placement placement;
		public Properties.Font font;
	}
}
