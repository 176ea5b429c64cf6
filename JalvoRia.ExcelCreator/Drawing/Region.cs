/*
 * Wraps System.Drawing.Region. Each set operation changes this region in place using the other
 * region's wrapped value, and leaves the argument unchanged. Graphics.Clip and
 * MeasureCharacterRanges hand out these wrappers, and Dispose releases the GDI+ region.
 */
using System;
using System.Drawing;
using SrcRegion = System.Drawing.Region;

namespace JalvoRia.Drawing
{
    public sealed class Region
    : 
        System.IDisposable
    {
        internal SrcRegion source;

        internal Region( SrcRegion source )
        {
            this.source = source;
        }

        public Region()
        {
            // A region made with no arguments is infinite, so it covers everything until narrowed.
            this.source = new SrcRegion();
        }

        public Region( System.Drawing.RectangleF rect )
        {
            this.source = new SrcRegion( rect );
        }

        public Region( JalvoRia.Drawing.Drawing2D.GraphicsPath path )
        {
            this.source = new SrcRegion( path.source );
        }

        public void
        Intersect(
            Region region
        )
        {
            this.source.Intersect( region.source );
        }

        public void
        Transform(
            JalvoRia.Drawing.Drawing2D.Matrix matrix
        )
        {
            // Moves the region's own points by the matrix; the region keeps the transformed shape.
            this.source.Transform( matrix.source );
        }

        public void
        Complement(
            Region region
        )
        {
            // After Complement, this region is the part of region that lies outside it. Exclude
            // does the reverse: it keeps the part of this region outside region.
            this.source.Complement( region.source );
        }

        public void
        Exclude(
            Region region
        )
        {
            this.source.Exclude( region.source );
        }

        public void
        Union(
            Region region
        )
        {
            this.source.Union( region.source );
        }

        public void
        Xor(
            Region region
        )
        {
            // Keeps only the areas covered by exactly one of the two regions.
            this.source.Xor( region.source );
        }

        public System.Drawing.RectangleF
        GetBounds( Graphics g )
        {
            // g's transform and page settings determine the coordinates the bounds are given in.
            return( this.source.GetBounds( g.source ) );
        }

        public JalvoRia.Drawing.Drawing2D.RegionData
        GetRegionData()
        {
            return(
                new JalvoRia.Drawing.Drawing2D.RegionData( this.source.GetRegionData() )
            );
        }

        public Region
        Clone()
        {
            // Returns an independent copy that needs its own Dispose.
            return( new Region( this.source.Clone() ) );
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }
}
