using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo
{
    /// <summary>
    /// Eigene Form.
    /// </summary>
    public abstract class SiCShape : FrameworkElement
    {
        private Pen _pen;

        /// <summary>
        /// Der Geometrie-Identifizierer für den DependencyPropertyKey.
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft Geometry an.
        /// </summary>
        private static readonly DependencyPropertyKey GeometryPropertyKey = DependencyProperty.RegisterReadOnly("Geometry", typeof(Geometry), typeof(SiCShape), new FrameworkPropertyMetadata(Geometry.Empty));

        /// <summary>
        /// Der Geometrie-Identifizierer für den DependencyPropertyKey.
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft Geometry an.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty = GeometryPropertyKey.DependencyProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft Fill an.
        /// </summary>
        public static readonly DependencyProperty FillProperty = Shape.FillProperty.AddOwner(typeof(SiCShape), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft Stroke an.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(SiCShape), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnPenChanged));

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft StrokeThickness an.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(SiCShape), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender, OnPenChanged));

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft StrokeLineJoin an.
        /// </summary>
        public static readonly DependencyProperty StrokeLineJoinProperty = Shape.StrokeLineJoinProperty.AddOwner(typeof(SiCShape), new FrameworkPropertyMetadata(PenLineJoin.Miter, FrameworkPropertyMetadataOptions.AffectsRender, OnPenChanged));

        /// <summary>
        /// Abhängige Klassen müssen diese Methode implementieren, um die Geometrie der Form zurückgeben.
        /// </summary>
        /// <returns>Die Geometrie der Form.</returns>
        protected abstract Geometry CreateGeometry();

        /// <summary>
        /// Ruft die formdefinierende Geometrie ab.
        /// </summary>
        public Geometry Geometry
        {
            get
            {
                return (Geometry)GetValue(GeometryPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(GeometryPropertyKey, value);
            }
        }

        /// <summary>
        /// Prüft, ob das Geometry-Property initialisiert ist. Reihenfolge das Aufrufs muss beachtet werden für korrekte Verwendung.
        /// </summary>
        /// <param name="force">Erzwingt eine Geometrie Aktualisierung.</param>
        protected void EnsureGeometry(bool force)
        {
            if (this.EnsureGeometryInternal(force))
            {
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Prüft, ob das Geometry-Property initialisiert ist. Reihenfolge des Aufrufs muss beachtet werden für korrekte Verwendung.
        /// </summary>
        /// <param name="force">Erzwingt eine Geometrie Aktualisierung.</param>
        /// <returns>True wenn eine Änderung aufgetreten ist, false andernfalls.</returns>
        private bool EnsureGeometryInternal(bool force)
        {
            Geometry geometry = this.Geometry;

            if (force || geometry == null || geometry == Geometry.Empty)
            {
                this.Geometry = this.CreateGeometry();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Behandelt Änderungen an Dependency Properties, die die angezeigte Geometrie beeinflussen.
        /// </summary>
        /// <param name="d">Das DependencyObject, das dieses Quäntchen im Cache speichert.</param>
        /// <param name="e">Beschreibt die Änderung des Property-Werts.</param>
        protected static void OnGeomertyParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SiCShape)d).EnsureGeometry(true);
        }

        /// <summary>
        /// Ruft den Pinsel ab, der die Fläche der Form füllt oder legt diesen fest.
        /// </summary>
        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }

            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Ruft den Pinsel ab, der den Kreisrand zeichnet, oder legt diesen fest.
        /// </summary>
        public Brush Stroke
        {
            get
            {
                return (Brush)GetValue(StrokeProperty);
            }

            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// Ruft die Dicke der Umrandung des Kreises ab oder legt diese fest.
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return (double)GetValue(StrokeThicknessProperty);
            }

            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Ruft die Art der Ecken der Umrandung ab oder legt diese fest.
        /// </summary>
        public PenLineJoin StrokeLineJoin
        {
            get
            {
                return (PenLineJoin)GetValue(StrokeLineJoinProperty);
            }

            set
            {
                SetValue(StrokeLineJoinProperty, value);
            }
        }

        /// <summary>
        /// Gibt die Dicke der gezeichneten Umrandung zurück (0, wenn keine gezeichnet wird).
        /// </summary>
        protected double GetStrokeThickness()
        {
            return this.IsPenNoOp ? 0 : Math.Abs(this.StrokeThickness);
        }

        /// <summary>
        /// Gibt die Größe zurück, die die Geometrie samt Umrandung einnimmt.
        /// </summary>
        protected Size GetNaturalSize()
        {
            this.EnsureGeometryInternal(false);
            Rect bounds = this.Geometry.GetRenderBounds(this.GetPen());
            return bounds.IsEmpty ? new Size() : new Size(Math.Max(bounds.Right, 0), Math.Max(bounds.Bottom, 0));
        }

        /// <summary>
        /// Bei Änderung der Stroke- bzw. StrokeThickness-Eigenschaft wird der Cache geleert.
        /// </summary>
        /// <param name="d">DependencyObject, das den Cache für den Stift enthält.</param>
        /// <param name="e">Beschreibt die Änderung des Property-Werts.</param>
        private static void OnPenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SiCShape)d)._pen = null;
        }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob beim rendern Stroke gerendert werden soll.
        /// </summary>
        protected bool IsPenNoOp
        {
            get
            {
                double strokeThickness = this.StrokeThickness;

                return this.Stroke == null || double.IsNaN(strokeThickness) || Math.Abs(strokeThickness) < 2.220446049250313e-15;
            }
        }

        /// <summary>
        /// Gibt den Stift zurück, der zum Zeichnen der Shape-Kontur verwendet wird.
        /// </summary>
        /// <returns>Der Stift, der zum Zeichnen des Shape-Striches verwendet wird.</returns>
        protected Pen GetPen()
        {
            if (this.IsPenNoOp)
            {
                return null;
            }

            if (this._pen == null)
            {
                double thickness = Math.Abs(this.StrokeThickness);

                this._pen = new Pen();
                this._pen.Thickness = thickness;
                this._pen.Brush = this.Stroke;
                this._pen.LineJoin = this.StrokeLineJoin;
            }

            return this._pen;
        }

        /// <summary>
        /// Gibt einen Wert zurück, der angibt, ob die Geometrie von der Größe abhängt.
        /// </summary>
        public virtual bool IsSizeDepended
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Legt die Position der Pfade für ein Element und seine untergeordneten Elemente im Layout-Slot fest, das von dem Hauptelement berechnet wurde.
        /// </summary>
        /// <param name="finalSize">Die für dieses Element zu verwendenden finalen Größen.</param>
        /// <returns>Size, der vom Element tatsächlich verwendet wird.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Erstellt eine Gliederung mit grafischen Anweisungen.
        /// </summary>
        /// <param name="drawingContext">Der Ausgabezeichnungsinhalt.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Alle relevanten Werte ermitteln für das Zeichnen.
            this.EnsureGeometryInternal(this.IsSizeDepended);

            Geometry geometry = this.Geometry;

            if (geometry != null && geometry != Geometry.Empty)
            {
                drawingContext.DrawGeometry(this.Fill, this.GetPen(), geometry);
            }
        }
    }
}
