// Stand-in for the members of the old GMap.NET map control (about version 1.5) that the map
// workspace uses. Map tiles and place-name search need the internet, so this control draws no
// tiles: it shows a plain latitude/longitude grid in Web Mercator, with the markers of its
// overlays, and supports panning by dragging and zooming. Search by place name reports failure.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }
    }

    public enum MapType
    {
        None = 0,
        GoogleMap = 1,
        GoogleSatellite = 4,
        GoogleLabels = 8,
        GoogleTerrain = 16,
        GoogleHybrid = 20,
        OpenStreetMap = 32,
        YahooMap = 64,
        YahooSatellite = 128,
        YahooLabels = 256,
        YahooHybrid = 333,
        BingMap = 444,
        BingSatellite = 555,
        BingHybrid = 666,
        ArcGIS_Map = 777,
        ArcGIS_Satellite = 788
    }

    public enum GeoCoderStatusCode
    {
        Unknow = -1,
        G_GEO_SUCCESS = 200,
        G_GEO_UNKNOWN_ADDRESS = 602
    }

    public enum MouseWheelZoomType
    {
        MousePositionAndCenter,
        MousePositionWithoutCenter,
        ViewCenter
    }
}

namespace GMap.NET.WindowsForms
{
    public delegate void MapZoomChanged();

    public enum MarkerTooltipMode
    {
        OnMouseOver,
        Never,
        Always
    }

    public class GMapToolTip
    {
        public Brush Fill { get; set; } = Brushes.White;
    }

    public class GMapMarker
    {
        public GMapMarker(PointLatLng position)
        {
            Position = position;
            Visible = true;
        }

        public PointLatLng Position { get; set; }

        public object Tag { get; set; }

        public string ToolTipText { get; set; }

        public MarkerTooltipMode ToolTipMode { get; set; }

        public GMapToolTip ToolTip { get; } = new GMapToolTip();

        public bool Visible { get; set; }

        public virtual void Draw(Graphics g, Point p)
        {
            g.FillEllipse(Brushes.Red, p.X - 5, p.Y - 5, 10, 10);
        }
    }

    public class GMapOverlay
    {
        public GMapOverlay(GMapControl control, string id)
        {
            Control = control;
            Id = id;
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += (s, e) => control?.Invalidate();
        }

        public GMapControl Control { get; private set; }

        public string Id { get; private set; }

        public bool IsVisibile { get; set; }

        public ObservableCollection<GMapMarker> Markers { get; private set; }
    }

    public class GMapControl : UserControl
    {
        private const int TileSize = 256;
        private double _zoom = 2;
        private PointLatLng _position;
        private Point _dragStart;
        private bool _dragging;

        public GMapControl()
        {
            DoubleBuffered = true;
            Overlays = new ObservableCollection<GMapOverlay>();
            MaxZoom = 17;
            MinZoom = 2;
            DragButton = MouseButtons.Left;
        }

        public event MapZoomChanged OnMapZoomChanged;

        public ObservableCollection<GMapOverlay> Overlays { get; private set; }

        public bool CanDragMap { get; set; }
        public bool GrayScaleMode { get; set; }
        public int LevelsKeepInMemmory { get; set; }
        public MapType MapType { get; set; }
        public bool MarkersEnabled { get; set; }
        public int MaxZoom { get; set; }
        public int MinZoom { get; set; }
        public MouseWheelZoomType MouseWheelZoomType { get; set; }
        public bool PolygonsEnabled { get; set; }
        public int RetryLoadTile { get; set; }
        public bool RoutesEnabled { get; set; }
        public bool ShowTileGridLines { get; set; }
        public MouseButtons DragButton { get; set; }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                double zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                if (zoom != _zoom)
                {
                    _zoom = zoom;
                    Invalidate();
                    OnMapZoomChanged?.Invoke();
                }
            }
        }

        public PointLatLng CurrentPosition
        {
            get { return _position; }
            set
            {
                _position = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Place names can't be looked up without the online geocoder.
        /// </summary>
        public GeoCoderStatusCode SetCurrentPositionByKeywords(string keys)
        {
            return GeoCoderStatusCode.G_GEO_UNKNOWN_ADDRESS;
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            PointF centre = ToPixel(_position);
            return FromPixel(centre.X + x - Width / 2f, centre.Y + y - Height / 2f);
        }

        public Point FromLatLngToLocal(PointLatLng point)
        {
            PointF centre = ToPixel(_position);
            PointF p = ToPixel(point);
            return new Point((int) (p.X - centre.X + Width / 2f), (int) (p.Y - centre.Y + Height / 2f));
        }

        /// <summary>
        /// Centres on the markers of the overlay at the largest zoom that shows them all.
        /// </summary>
        public bool ZoomAndCenterMarkers(string overlayId)
        {
            var markers = Overlays.Where(o => o.Id == overlayId).SelectMany(o => o.Markers).Where(m => m.Visible).ToList();
            if (markers.Count == 0)
            {
                return false;
            }
            double minLat = markers.Min(m => m.Position.Lat), maxLat = markers.Max(m => m.Position.Lat);
            double minLng = markers.Min(m => m.Position.Lng), maxLng = markers.Max(m => m.Position.Lng);
            _position = new PointLatLng((minLat + maxLat) / 2, (minLng + maxLng) / 2);
            double zoom = MaxZoom;
            while (zoom > MinZoom)
            {
                _zoom = zoom;
                Point a = FromLatLngToLocal(new PointLatLng(maxLat, minLng));
                Point b = FromLatLngToLocal(new PointLatLng(minLat, maxLng));
                if (a.X >= 0 && a.Y >= 0 && b.X <= Width && b.Y <= Height)
                {
                    break;
                }
                zoom--;
            }
            Zoom = zoom;
            Invalidate();
            return true;
        }

        public Image ToImage()
        {
            var bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            return bitmap;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (CanDragMap && e.Button == DragButton)
            {
                _dragging = true;
                _dragStart = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragging)
            {
                CurrentPosition = FromLocalToLatLng(Width / 2 - (e.X - _dragStart.X), Height / 2 - (e.Y - _dragStart.Y));
                _dragStart = e.Location;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragging = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Zoom = Zoom + Math.Sign(e.Delta);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (var pen = new Pen(Color.LightGray))
            {
                double step = 180 / Math.Pow(2, Math.Floor(_zoom));
                step = Math.Max(step, 0.001);
                for (double lng = -180; lng <= 180; lng += step)
                {
                    int x = FromLatLngToLocal(new PointLatLng(0, lng)).X;
                    if (x >= 0 && x <= Width) g.DrawLine(pen, x, 0, x, Height);
                }
                for (double lat = -80; lat <= 80; lat += step)
                {
                    int y = FromLatLngToLocal(new PointLatLng(lat, 0)).Y;
                    if (y >= 0 && y <= Height) g.DrawLine(pen, 0, y, Width, y);
                }
            }
            if (!MarkersEnabled)
            {
                return;
            }
            foreach (GMapOverlay overlay in Overlays.Where(o => o.IsVisibile))
            {
                foreach (GMapMarker marker in overlay.Markers.Where(m => m.Visible).ToList())
                {
                    Point p = FromLatLngToLocal(marker.Position);
                    marker.Draw(g, p);
                    if (marker.ToolTipMode == MarkerTooltipMode.Always && !string.IsNullOrEmpty(marker.ToolTipText))
                    {
                        SizeF size = g.MeasureString(marker.ToolTipText, Font);
                        var box = new RectangleF(p.X + 8, p.Y - size.Height - 4, size.Width + 4, size.Height + 2);
                        g.FillRectangle(marker.ToolTip.Fill, box);
                        g.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
                        g.DrawString(marker.ToolTipText, Font, Brushes.Black, box.X + 2, box.Y + 1);
                    }
                }
            }
        }

        private PointF ToPixel(PointLatLng point)
        {
            double scale = TileSize * Math.Pow(2, _zoom);
            double lat = Math.Max(-85.05, Math.Min(85.05, point.Lat)) * Math.PI / 180;
            double x = (point.Lng + 180) / 360 * scale;
            double y = (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * scale;
            return new PointF((float) x, (float) y);
        }

        private PointLatLng FromPixel(double x, double y)
        {
            double scale = TileSize * Math.Pow(2, _zoom);
            double lng = x / scale * 360 - 180;
            double n = Math.PI - 2 * Math.PI * y / scale;
            double lat = 180 / Math.PI * Math.Atan(Math.Sinh(n));
            return new PointLatLng(lat, lng);
        }
    }
}

namespace GMap.NET.WindowsForms.Markers
{
    public class GMapMarkerCross : GMapMarker
    {
        public GMapMarkerCross(PointLatLng p) : base(p)
        {
        }

        public override void Draw(Graphics g, Point p)
        {
            g.DrawLine(Pens.Red, p.X - 5, p.Y, p.X + 5, p.Y);
            g.DrawLine(Pens.Red, p.X, p.Y - 5, p.X, p.Y + 5);
        }
    }

    public class GMapMarkerGoogleRed : GMapMarker
    {
        public GMapMarkerGoogleRed(PointLatLng p) : base(p)
        {
        }

        public override void Draw(Graphics g, Point p)
        {
            g.FillEllipse(Brushes.Red, p.X - 5, p.Y - 12, 10, 10);
            g.DrawLine(Pens.DarkRed, p.X, p.Y - 2, p.X, p.Y);
        }
    }

    public class GMapMarkerGoogleGreen : GMapMarker
    {
        public GMapMarkerGoogleGreen(PointLatLng p) : base(p)
        {
        }

        public override void Draw(Graphics g, Point p)
        {
            g.FillEllipse(Brushes.Green, p.X - 5, p.Y - 12, 10, 10);
            g.DrawLine(Pens.DarkGreen, p.X, p.Y - 2, p.X, p.Y);
        }
    }
}
