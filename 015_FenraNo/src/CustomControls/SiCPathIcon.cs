using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls
{
    public class SiCPathIcon : Shape
    {
        private Brush _defaultFill;

        //Required override, defines the geometry of the vonctrols as it is based upon Shape. Return a generic geometry
        protected override Geometry DefiningGeometry => CreateGeometry();

        //Required for Path Data. Must use object in order to hand DrawingBrush in addition to Geometry.
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data",
            typeof(object),
            typeof(SiCPathIcon),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                DataPropertyChanged));
        
        public object Data
        {
            get { return (object) GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

            // Grab the Fill and save it.
        private static void DataPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCPathIcon)
            {
                SiCPathIcon pathIcon = sender as SiCPathIcon;
                if (pathIcon.Data is DrawingBrush)
                {
                    pathIcon.Fill = (Brush)(pathIcon.Data as DrawingBrush);
                    if (pathIcon.OverrideFill != null) OverrideFillPropertyChanged(sender, args);
                    return;
                }

                pathIcon._defaultFill = pathIcon.Fill;
                if (pathIcon.OverrideFill != null) OverrideFillPropertyChanged(sender, args);
            }
        }

        // Implementation of OverrideFill as a DependancyProperty
        public static readonly DependencyProperty OverrideFillProperty = DependencyProperty.Register(
            "OverrideFill",
            typeof(Brush),
            typeof(SiCPathIcon),
            new FrameworkPropertyMetadata(null, OverrideFillPropertyChanged));

        public Brush OverrideFill
        {
            get { return (Brush) GetValue(OverrideFillProperty); }
            set { SetValue(OverrideFillProperty, value); }
        }

        // Handle the Changed code. If the override fill is null then use the default
        private static void OverrideFillPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCPathIcon)
            {
                var pathIcon = sender as SiCPathIcon;
                if (pathIcon.Data is Geometry)
                {
                    if (pathIcon.OverrideFill != null)
                    {
                        pathIcon.Fill = pathIcon.OverrideFill;
                    }
                    else
                    {
                        pathIcon.Fill = pathIcon._defaultFill;
                    }
                }

                if (pathIcon.Data is DrawingBrush)
                {
                    if (pathIcon.OverrideFill != null)
                    {
                        pathIcon.OpacityMask = (DrawingBrush)(pathIcon.Data as DrawingBrush);
                        pathIcon.Fill = pathIcon.OverrideFill;
                    }
                    else
                    {
                        pathIcon.OpacityMask = null;
                        pathIcon.Fill = (Brush)(pathIcon.Data as DrawingBrush);
                    }
                }
            }
        }

        //All the initial work for our constructor. This stores the Fill that we need for the override fill.
        public SiCPathIcon()
        {
            Loaded += (o, i) => { if (Fill != OverrideFill) _defaultFill = this.Fill; };
        }

        // This resolves the path / dataof the icon based upon Brush if provided, otherwise raw geometry
        protected Geometry CreateGeometry()
        {
            if (Data is Geometry)
            {
                return Data as Geometry;
            }

            if (Data is DrawingBrush)
            {
                var tileRect = new Rect(0.0, 0.0, double.IsNaN(Width) ? ActualWidth : Width, double.IsNaN(Height) ? ActualHeight : Height);

                if (tileRect.Width > tileRect.Height)
                {
                    tileRect.Width = tileRect.Height;
                }
                else
                {
                    tileRect.Height = tileRect.Width;
                }

                return new RectangleGeometry(tileRect);
            }

            return Geometry.Empty;
        }
    }
}
