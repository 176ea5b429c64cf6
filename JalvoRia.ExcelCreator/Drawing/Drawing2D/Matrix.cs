namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// Wraps a GDI+ matrix that it owns; call Dispose to release it.
	/// </summary>
	public sealed class Matrix : System.IDisposable {
		internal System.Drawing.Drawing2D.Matrix source;

		/// <summary>
		/// Takes over an existing GDI+ matrix, as Clone does, without copying it.
		/// </summary>
		internal Matrix(System.Drawing.Drawing2D.Matrix source) {
			this.source = source;
		}

		public Matrix() {
			source = new System.Drawing.Drawing2D.Matrix();
		}

		public Matrix(float m11, float m12, float m21, float m22, float dx, float dy) {
			source = new System.Drawing.Drawing2D.Matrix(m11, m12, m21, m22, dx, dy);
		}

		/// <summary>
		/// Returns the six values m11, m12, m21, m22, dx and dy, in that order.
		/// </summary>
		public float[] Elements { get { return source.Elements; } }

		// Summary:
		//     Gets a value indicating whether this System.Drawing.Drawing2D.Matrix object is
		//     the identity matrix.
		//
		// Returns:
		//     This property is true if this System.Drawing.Drawing2D.Matrix is identity; otherwise,
		//     false.
		public bool IsIdentity { get { return source.IsIdentity; } }

		// Summary:
		//     Gets a value that indicates whether this System.Drawing.Drawing2D.Matrix object
		//     is invertible.
		//
		// Returns:
		//     This property is true if this System.Drawing.Drawing2D.Matrix object is invertible;
		//     otherwise, false.
		public bool IsInvertible { get { return source.IsInvertible; } }

		// Summary:
		//     Gets the x translation value (the dx value, or the element in the third row and
		//     first column) of this System.Drawing.Drawing2D.Matrix object.
		//
		// Returns:
		//     A value that represents the x translation value of this System.Drawing.Drawing2D.Matrix
		//     object.
		public float OffsetX { get { return source.OffsetX; } }

		// Summary:
		//     Gets the y translation value (the dy value, or the element in the third row and
		//     second column) of this System.Drawing.Drawing2D.Matrix object.
		//
		// Returns:
		//     A value that represents the y translation value of this System.Drawing.Drawing2D.Matrix
		//     object.
		public float OffsetY { get { return source.OffsetY; } }

		// Summary:
		//     Applies a clockwise rotation about the origin to this System.Drawing.Drawing2D.Matrix
		//     object.
		//
		// Parameters:
		//   angle:
		//     The angle of the rotation.
		//
		//   order:
		//     A System.Drawing.Drawing2D.MatrixOrder enumeration that specifies the order (append
		//     or prepend) in which the rotation is applied.
		public void Rotate(float angle, MatrixOrder order) {
			// The order is cast to the GDI+ MatrixOrder, so the values of both enums must match.
			source.Rotate(angle, (System.Drawing.Drawing2D.MatrixOrder)order);
		}

		//
		// Summary:
		//     Applies a clockwise rotation about a specified point to this System.Drawing.Drawing2D.Matrix
		//     object.
		//
		// Parameters:
		//   angle:
		//     The angle of the rotation, in degrees.
		//
		//   point:
		//     The center of rotation.
		//
		//   order:
		//     A System.Drawing.Drawing2D.MatrixOrder enumeration that specifies the order (append
		//     or prepend) in which the rotation is applied.
		public void RotateAt(float angle, System.Drawing.PointF point, MatrixOrder order) {
			source.RotateAt(angle, point, (System.Drawing.Drawing2D.MatrixOrder)order);
		}

		//
		// Summary:
		//     Applies the specified scale vector to this System.Drawing.Drawing2D.Matrix by prepending
		//     the scale vector.
		//
		// Parameters:
		//   scaleX:
		//     The value by which to scale this System.Drawing.Drawing2D.Matrix object in the
		//     x-axis direction.
		//
		//   scaleY:
		//     The value by which to scale this System.Drawing.Drawing2D.Matrix object in the
		//     y-axis direction.
		public void Scale(float scaleX, float scaleY) {
			// With no order given, the scale is prepended, the GDI+ default.
			source.Scale(scaleX, scaleY);
		}

		//
		// Summary:
		//     Applies the specified scale vector to this System.Drawing.Drawing2D.Matrix using
		//     the specified order.
		//
		// Parameters:
		//   scaleX:
		//     The value by which to scale this System.Drawing.Drawing2D.Matrix object in the
		//     x-axis direction.
		//
		//   scaleY:
		//     The value by which to scale this System.Drawing.Drawing2D.Matrix object in the
		//     y-axis direction.
		//
		//   order:
		//     A System.Drawing.Drawing2D.MatrixOrder enumeration that specifies whether to
		//     append or prepend the scale vector.
		public void Scale(float scaleX, float scaleY, MatrixOrder order) {
			source.Scale(scaleX, scaleY, (System.Drawing.Drawing2D.MatrixOrder)order);
		}

		//
		// Summary:
		//     Translates the coordinates of this System.Drawing.Drawing2D.Matrix object by
		//     using the specified values.
		//
		// Parameters:
		//   offsetX:
		//     The value by which to offset the x-coordinates of this Matrix object.
		//
		//   offsetY:
		//     The value by which to offset the y-coordinates of this Matrix object.
		public void Translate(float offsetX, float offsetY) {
			// With no order given, the translation is prepended.
			source.Translate(offsetX, offsetY);
		}

		//
		// Summary:
		//     Translates the coordinates of this System.Drawing.Drawing2D.Matrix object by
		//     using the specified values in the specified order.
		//
		// Parameters:
		//   offsetX:
		//     The value by which to offset the x-coordinates of this Matrix object.
		//
		//   offsetY:
		//     The value by which to offset the y-coordinates of this Matrix object.
		//
		//   order:
		//     A System.Drawing.Drawing2D.MatrixOrder enumeration that specifies whether to
		//     append or prepend the translation matrix.
		public void Translate(float offsetX, float offsetY, MatrixOrder order) {
			source.Translate(offsetX, offsetY, (System.Drawing.Drawing2D.MatrixOrder)order);
		}

		//
		// Summary:
		//     Multiplies this System.Drawing.Drawing2D.Matrix object by the given System.Drawing.Drawing2D.Matrix
		//     object, prepending the specified System.Drawing.Drawing2D.Matrix object.
		//
		// Parameters:
		//   matrix:
		//     The System.Drawing.Drawing2D.Matrix object by which to multiply this System.Drawing.Drawing2D.Matrix
		//     object.
		public void Multiply(Matrix matrix) {
			// Without an order, the argument matrix is prepended to this one.
			source.Multiply(matrix.source);
		}

		//
		// Summary:
		//     Multiplies this System.Drawing.Drawing2D.Matrix object by the given System.Drawing.Drawing2D.Matrix
		//     object in the specified order.
		//
		// Parameters:
		//   matrix:
		//     The second System.Drawing.Drawing2D.Matrix object.
		//
		//   order:
		//     A System.Drawing.Drawing2D.MatrixOrder enumeration that specifies whether the
		//     matrix is prepended or appended.
		public void Multiply(Matrix matrix, MatrixOrder order) {
			source.Multiply(matrix.source, (System.Drawing.Drawing2D.MatrixOrder)order);
		}

		//
		// Summary:
		//     Applies the specified shear vector to this System.Drawing.Drawing2D.Matrix object
		//     by prepending the shear transformation.
		//
		// Parameters:
		//   shearX:
		//     The horizontal shear factor.
		//
		//   shearY:
		//     The vertical shear factor.
		public void Shear(float shearX, float shearY) {
			source.Shear(shearX, shearY);
		}

		// Summary:
		//     Inverts this System.Drawing.Drawing2D.Matrix object, if it is invertible.
		// Exceptions:
		//   System.ArgumentException:
		//     This System.Drawing.Drawing2D.Matrix object is not invertible.
		public void Invert() {
			// Throws ArgumentException when the matrix is singular; check IsInvertible first.
			source.Invert();
		}

		// Summary:
		//     Sets this System.Drawing.Drawing2D.Matrix object to an identity matrix.
		public void Reset() {
			source.Reset();
		}

		public Matrix Clone() {
			// The clone owns its own GDI+ matrix and must be disposed separately.
			return new Matrix(source.Clone());
		}

		//
		// Summary:
		//     Releases all resources used by this System.Drawing.Drawing2D.Matrix object.
		public void Dispose() {
			source.Dispose();
		}

	}
}
