/*
 * Wraps a System.Drawing.Drawing2D.GraphicsState; only this assembly can create one.
 */
namespace JalvoRia.Drawing.Drawing2D {
	public sealed class GraphicsState {
		internal System.Drawing.Drawing2D.GraphicsState source;

		internal GraphicsState(System.Drawing.Drawing2D.GraphicsState source) {
			this.source = source;
		}
	}

}
