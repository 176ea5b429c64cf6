namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// Owns its GDI+ path; every Add call changes that path in place.
	/// </summary>
	public sealed class GraphicsPath : System.IDisposable {
		internal System.Drawing.Drawing2D.GraphicsPath source;

		public GraphicsPath() {
			source = new System.Drawing.Drawing2D.GraphicsPath();
		}

		public int PointCount { get { return source.PointCount; } }

		/// <summary>
		/// PathTypes and PathPoints come from GDI+ and line up index for index, with PointCount
		/// entries each.
		/// </summary>
		public byte[] PathTypes { get { return source.PathTypes; } }

		public System.Drawing.PointF[] PathPoints { get { return source.PathPoints; } }

		/// <summary>
		/// The fill mode is cast between the two enums, so their values must match.
		/// </summary>
		public FillMode FillMode { get { return (FillMode)source.FillMode; } set { source.FillMode = (System.Drawing.Drawing2D.FillMode)value; } }

		public void AddPolygon(System.Drawing.Point[] points) {
			source.AddPolygon(points);
		}

		public void AddPolygon(System.Drawing.PointF[] points) {
			source.AddPolygon(points);
		}

		public void AddRectangle(System.Drawing.RectangleF rect) {
			source.AddRectangle(rect);
		}

		//
		// Summary:
		//     Adds the outline of a pie shape to this path.
		//
		// Parameters:
		//   x:
		//     The x-coordinate of the upper-left corner of the bounding rectangle that defines
		//     the ellipse from which the pie shape comes.
		//
		//   y:
		//     The y-coordinate of the upper-left corner of the bounding rectangle that defines
		//     the ellipse from which the pie shape comes.
		//
		//   width:
		//     The width of the bounding rectangle that defines the ellipse from which the pie
		//     shape comes.
		//
		//   height:
		//     The height of the bounding rectangle that defines the ellipse from which the pie
		//     shape comes.
		//
		//   startAngle:
		//     The starting angle for the pie section, measured in degrees clockwise from the
		//     x-axis.
		//
		//   sweepAngle:
		//     The angle between startAngle and the end of the pie section, measured in degrees
		//     clockwise from startAngle.
		public void AddPie(float x, float y, float width, float height, float startAngle, float sweepAngle) {
			source.AddPie(x, y, width, height, startAngle, sweepAngle);
		}

		public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle) {
			source.AddArc(x, y, width, height, startAngle, sweepAngle);
		}

		public void AddBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) {
			source.AddBezier(x1, y1, x2, y2, x3, y3, x4, y4);
		}

		//
		// Summary:
		//     Adds a spline curve to this path. The curve is defined by an array of System.Drawing.PointF
		//     structures and a tension.
		//
		// Parameters:
		//   points:
		//     An array of System.Drawing.PointF structures that defines the spline.
		//
		//   tension:
		//     A value greater than or equal to 0.0F that specifies the tension of the curve.
		//
		// Exceptions:
		//   System.ArgumentNullException:
		//     The points array is null.
		//
		//   System.ArgumentException:
		//     The points array contains fewer than three elements.
		public void AddClosedCurve(System.Drawing.PointF[] points, float tension) {
			source.AddClosedCurve(points, tension);
		}

		//
		// Summary:
		//     Adds an ellipse to the current path.
		//
		// Parameters:
		//   x:
		//     The x-coordinate of the upper-left corner of the bounding rectangle that defines
		//     the ellipse.
		//
		//   y:
		//     The y-coordinate of the upper-left corner of the bounding rectangle that defines
		//     the ellipse.
		//
		//   width:
		//     The width of the bounding rectangle that defines the ellipse.
		//
		//   height:
		//     The height of the bounding rectangle that defines the ellipse.
		public void AddEllipse(float x, float y, float width, float height) {
			source.AddEllipse(x, y, width, height);
		}

		/// <summary>
		/// Adds an open spline, unlike AddClosedCurve, which closes the figure.
		/// </summary>
		public void AddCurve(System.Drawing.PointF[] points, float tension) {
			source.AddCurve(points, tension);
		}

		/// <summary>
		/// Draws only numberOfSegments segments, starting at points[offset]; the other points still
		/// shape the curve.
		/// </summary>
		public void AddCurve(System.Drawing.PointF[] points, int offset, int numberOfSegments, float tension) {
			source.AddCurve(points, offset, numberOfSegments, tension);
		}

		public void Dispose() {
			source.Dispose();
		}
	}

}
