/*
 * A WrapPanel that can start its lines from any corner, chosen by WrapDirection. For TopLeft it
 * leaves arrangement to the base panel. For the other corners ArrangeOverride redoes the wrapping
 * itself, using UVSize to treat width and height as length along a line and thickness across it,
 * and hands each finished line to ArrangeLine. ArrangeLine places slots from the top left as usual
 * and then mirrors them horizontally, vertically or both; measuring is inherited unchanged, so
 * only placement differs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    public class SiCWrapPanel : WrapPanel
    {
        // ------------------------------------------------------------------
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register( "WrapDirection", typeof( SiERectPosition ), typeof( SiCWrapPanel ),
            new FrameworkPropertyMetadata( SiERectPosition.TopLeft )
            );

        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        public SiERectPosition WrapDirection
        {
            // Registered as WrapDirection with TopLeft as the default, so a new panel behaves like
            // a plain WrapPanel; the metadata sets no AffectsArrange option, so a change takes
            // effect at the next layout pass.
            get { return ( SiERectPosition )GetValue( DirectionProperty ); }
            set { SetValue( DirectionProperty, value ); }
        }

        // ------------------------------------------------------------------
        private void ArrangeLine( Size finalSize, double v, double lineV, int start, int end, bool useItemU, double itemU )
        {
            // u runs along the line from its start; v is the line's offset across the panel and
            // lineV its thickness, so every slot is lineV thick whatever the child's own size.
            double u = 0;
            bool isHorizontal = Orientation == Orientation.Horizontal;
            UIElementCollection children = InternalChildren;

            for ( int i = start; i < end; i++ )
            {
                UIElement child = children[ i ];
                if ( child != null )
                {
                    SiCWrapPanel.UVSize sz = new SiCWrapPanel.UVSize( Orientation, child.DesiredSize.Width, child.DesiredSize.Height );
                    // With ItemWidth or ItemHeight set along the line, every slot has that fixed
                    // length; otherwise the slot takes the child's desired length.
                    double layoutSlotU = useItemU ? itemU : sz.U;
                    Rect slot = new Rect(
                                    isHorizontal ? u : v,
                                    isHorizontal ? v : u,
                                    isHorizontal ? layoutSlotU : lineV,
                                    isHorizontal ? lineV : layoutSlotU);
                    // the lines start from the corner that WrapDirection names
                    if ( WrapDirection == SiERectPosition.TopRight || WrapDirection == SiERectPosition.BottomRight )
                        slot.X = finalSize.Width - slot.X - slot.Width;
                    // Mirroring uses the final panel size: a slot at X 0 with width 100 in a 300
                    // wide panel moves to X 200 and so touches the right edge. Y is mirrored the
                    // same way for BottomLeft and BottomRight, under either Orientation.
                    if ( WrapDirection == SiERectPosition.BottomLeft || WrapDirection == SiERectPosition.BottomRight )
                        slot.Y = finalSize.Height - slot.Y - slot.Height;
                    child.Arrange( slot );
                    u += layoutSlotU;
                }
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Arrange content
        /// </summary>
        /// <param name="finalSize">Final size.</param>
        /// <returns>Desired size.</returns>
        protected override Size ArrangeOverride( Size finalSize )
        {
            // TopLeft matches plain WrapPanel placement, so the base arrangement is used
            // unchanged.
            if ( WrapDirection == SiERectPosition.TopLeft )
                return base.ArrangeOverride( finalSize );

            int firstInLine = 0;
            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;
            double accumulatedV = 0;
            // itemU is the fixed slot length along the line, taken from ItemWidth when horizontal
            // and ItemHeight when vertical; NaN means it is not set.
            double itemU = ( Orientation == System.Windows.Controls.Orientation.Horizontal ? itemWidth : itemHeight );
            SiCWrapPanel.UVSize lineSize = new SiCWrapPanel.UVSize( Orientation );
            SiCWrapPanel.UVSize panelSize = new SiCWrapPanel.UVSize( Orientation, finalSize.Width, finalSize.Height );
            bool useItemWidth = !double.IsNaN( itemWidth );
            bool useItemHeight = !double.IsNaN( itemHeight );
            bool useItemU = ( Orientation == System.Windows.Controls.Orientation.Horizontal ? useItemWidth : useItemHeight );

            UIElementCollection children = InternalChildren;

            for ( int i = 0, count = children.Count; i < count; i++ )
            {
                UIElement child = children[ i ];
                if ( child != null )
                {
                    SiCWrapPanel.UVSize sz = new SiCWrapPanel.UVSize(
                        Orientation,
                        useItemWidth ? itemWidth : child.DesiredSize.Width,
                        useItemHeight ? itemHeight : child.DesiredSize.Height );

                    // Example, horizontal in a 250 wide panel with children 100 wide each: the
                    // first two fill 200, the third would make 300, so the line of two is arranged
                    // and the third starts the next line.
                    if ( lineSize.U + sz.U > panelSize.U )
                    {
                        //если блок не влезает в оставшееся место контейнера,
                        //оформляем предыдущую строку и новый блок переносим на новую строку
                        ArrangeLine( finalSize, accumulatedV, lineSize.V, firstInLine, i, useItemU, itemU );
                        accumulatedV += lineSize.V;
                        lineSize = sz;
                        // The ++i in the call is evaluated after i is passed as start, so the
                        // range holds only that child, and the line after it starts empty.
                        if ( sz.U > panelSize.U )
                        {
                            //если 1 блок не вмещается в контейнер,
                            //оформияем его строкой
                            ArrangeLine( finalSize, accumulatedV, sz.V, i, ++i, useItemU, itemU );

                            accumulatedV += sz.V;
                            lineSize = new SiCWrapPanel.UVSize( Orientation );
                        }

                        firstInLine = i;
                    }
                    else
                    {
                        lineSize.U += sz.U;
                        lineSize.V = Math.Max( sz.V, lineSize.V );
                    }
                }
            }

            // Runs whenever items remain after the last break, including when nothing wrapped at
            // all.
            if ( firstInLine < children.Count )
            {
                //оформляем остаток в последней строке
                ArrangeLine( finalSize, accumulatedV, lineSize.V, firstInLine, children.Count, useItemU, itemU );
            }

            // The whole finalSize is reported as used, however much the lines fill.
            return finalSize;
        }

        // ==================================================================
        private struct UVSize
        {
            /// <summary>
            /// U is the extent along Orientation (width when horizontal, height when vertical) and
            /// V the extent across it. Example, vertical: Width 40 and Height 20 give U 20 and V
            /// 40.
            /// </summary>
            internal double U;
            internal double V;
            private Orientation _orientation;

            // ------------------------------------------------------------------
            internal UVSize( Orientation orientation, double width, double height )
            {
                // Both fields must be assigned before the Width and Height setters run, because a
                // struct constructor cannot use its members until every field is set.
                this.U = ( this.V = 0.0 );
                this._orientation = orientation;
                this.Width = width;
                this.Height = height;
            }

            // ------------------------------------------------------------------
            internal UVSize( Orientation orientation )
            {
                this.U = ( this.V = 0.0 );
                this._orientation = orientation;
            }

            // ------------------------------------------------------------------
            internal double Width
            {
                get
                {
                    if ( this._orientation != Orientation.Horizontal )
                    {
                        return this.V;
                    }
                    return this.U;
                }
                set
                {
                    if ( this._orientation != Orientation.Horizontal )
                    {
                        this.V = value;
                        return;
                    }
                    this.U = value;
                }
            }

            // ------------------------------------------------------------------
            internal double Height
            {
                get
                {
                    if ( this._orientation != Orientation.Horizontal )
                    {
                        return this.U;
                    }
                    return this.V;
                }
                set
                {
                    if ( this._orientation != Orientation.Horizontal )
                    {
                        this.U = value;
                        return;
                    }

                    this.V = value;
                }
            }
        }
    }
}
