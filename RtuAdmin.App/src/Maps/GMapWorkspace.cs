/*
 * Shows a project's RTUs as markers on a GMap.NET map and lets the user switch and remember the
 * map source, search for a place, save the view as a JPEG, and move the selected RTU with a
 * right-click. SetProjectAndRtu starts a background thread that waits out any download, rebuilds
 * the RTU overlay, and for a newly shown project asks the UI thread to fit the view to the
 * markers. The selected RTU (_rtu) gets a red marker and the others green ones; RTUs outside the
 * project's default group get a tooltip color per group. The zoom bar and the map zoom follow each
 * other through two change handlers, and the last mouse-down position is stored for the context
 * menu and double-click zoom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Maps
{
    public partial class GMapWorkspace
    {
        /// <summary>
        /// Non-default group ids in order of first appearance; a group's position here picks its
        /// tooltip brush, and the list is cleared on each project install.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _groups = new System.Collections.Generic.List<int>();
        /// <summary>
        /// One cross marker reused for every search; it is put back into the RTU overlay on each
        /// install and stays hidden until a search succeeds.
        /// </summary>
        readonly GMapMarker _findMarker = new GMapMarkerCross(new GMap.NET.PointLatLng(0, 0));

        public GMapWorkspace()
        {
            InitializeComponent();
            CustomInit();
        }

        private void CustomInit()
        {
            // Runs after InitializeComponent because the overlay is bound to mapControl1, which
            // must already exist.
            _rtuOverlay = new GMapOverlay(mapControl1, RTUOVERLAYID);
            _rtuOverlay.IsVisibile = true;
            this.mapControl1.Overlays.Add(_rtuOverlay);
            mapControl1.DragButton = System.Windows.Forms.MouseButtons.Left;

            SetupMapSourceCombo();
            // A stored value that cannot be read, or is no defined MapType, falls back to Google
            // Map.
            int mapType = (int)MapType.GoogleMap;
            try { mapType = Properties.Settings.Default.MapType; }
            catch { mapType = (int)MapType.GoogleMap; }
            if (Enum.IsDefined(typeof(MapType), mapType))
                this.MapSource = (MapType)mapType;
            else
                this.MapSource = MapType.GoogleMap;

            MakeContextMenu();
        }

        /// <summary>
        /// The menu holds the single "Place RTU here" item, whose Enabled state
        /// mapControl1_MouseDown sets on each right-click.
        /// </summary>
        private void MakeContextMenu()
        {
            _contextMenu = new System.Windows.Forms.ContextMenuStrip();
            _contextMenu.ShowImageMargin = false;
            _placeRtuHereItem = new System.Windows.Forms.ToolStripMenuItem("&Place RTU here", null, this.PlaceRtuHere);
            _placeRtuHereItem.Name = "PlaceHereMenu";
            _contextMenu.Items.Add(_placeRtuHereItem);
        }

        private void AddMapSource(MapType map, string name)
        {
            mapSourceCombo.Items.Add(name);
            // Keeps _comboMapTypes aligned with the combo items by index, so the selected index
            // maps straight to a MapType.
            _comboMapTypes.Add(map);
        }
        private void SetupMapSourceCombo()
        {
            mapSourceCombo.Items.Clear();
            AddMapSource(MapType.GoogleMap, "Google Map");
            AddMapSource(MapType.GoogleTerrain, "Google Terrain");
            AddMapSource(MapType.GoogleHybrid, "Google Hybrid");
            AddMapSource(MapType.BingMap, "Bing Map");
            AddMapSource(MapType.BingSatellite, "Bing Satellite");
            AddMapSource(MapType.GoogleHybrid, "Bing Hybrid");
            AddMapSource(MapType.OpenStreetMap, "OpenStreetMap");
            AddMapSource(MapType.ArcGIS_Map, "ArcGIS");
            AddMapSource(MapType.ArcGIS_Satellite, "ArcGIS Satellite");
            AddMapSource(MapType.YahooMap, "Yahoo Map");
            AddMapSource(MapType.YahooHybrid, "Yahoo Hybrid");
        }
        private void mapSourceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            MapType mapType = this.MapSourceComboValue;
            if (mapType != mapControl1.MapType)
                mapControl1.MapType = mapType;
            // A failure to write the setting is ignored, so the map still switches.
            try { Properties.Settings.Default.MapType = (int)mapType; }
            catch (Exception) { }
        }
        private void findButton_Click(object sender, EventArgs e)
        {
            this.Find(this.findBox.Text);
        }

        private void findBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                this.Find(this.findBox.Text);
        }

        private void Find(string place)
        {
            // Empty or one-character text skips the search, but focus still goes back to the map.
            if (place.Length > 1)
            {
                GeoCoderStatusCode status = this.mapControl1.SetCurrentPositionByKeywords(place);
                if (status == GeoCoderStatusCode.G_GEO_SUCCESS)
                {
                    // On success the map is zoomed to level 14 and the cross marker is placed at
                    // the new center, which SetCurrentPositionByKeywords has just set.
                    mapControl1.Zoom = 14;
                    _findMarker.Position = mapControl1.CurrentPosition;
                    _findMarker.Visible = true;
                }
                else
                {
                    MainForm parentView = ToolboxApplication.RootForm;
                    // The message box is queued through the root form's Dispatcher, so Find
                    // returns before it is shown.
                    parentView.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        System.Windows.Forms.MessageBox.Show(parentView, "Location not found",
                                                  "Not Found", System.Windows.Forms.MessageBoxButtons.OK,
                                                  System.Windows.Forms.MessageBoxIcon.Question);
                        return;
                    }));
                }
            }
            mapControl1.Focus();
        }

        public void imageButton_Click(object sender, EventArgs e)
        {
            SaveImage();
        }
        public void SaveImage()
        {
            // The bitmap is taken before the dialog opens, so it shows the map at the time of the
            // click; it is written as JPEG whatever file name is chosen.
            Image bitmap = this.mapControl1.ToImage();
            System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
            saveFile.Filter = "JPEG files (*.jpg;*.jpeg)|*.jpg;*.jpeg|All files (*.*)|*.*";
            if (saveFile.ShowDialog(ToolboxApplication.RootForm) == System.Windows.Forms.DialogResult.OK)
                bitmap.Save(saveFile.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }
        /// <summary>
        /// Matches by Equals against each marker's Tag and returns the first match, or null when
        /// the RTU has no marker.
        /// </summary>
        public GMap.NET.WindowsForms.GMapMarker GetMarker(Rtu rtu)
        {
            foreach (GMapMarker mark in _rtuOverlay.Markers)
                if (rtu.Equals(mark.Tag))
                    return mark;
            return null;
        }
        /// <summary>
        /// Unlike GetMarker, this compares Tag with the object == operator, so only the same Rtu
        /// instance matches.
        /// </summary>
        private GMapMarker FindMarker(Rtu rtu)
        {
            foreach (GMapMarker m in _rtuOverlay.Markers)
                if (m.Tag == rtu)
                    return m;
            return null;
        }



        #region Marker Routines

        /// <summary>
        /// Expects an object[] of { project, rtu } from SetProjectAndRtu; a null argument only
        /// clears the overlay and group list.
        /// </summary>
        private void InstallProjectThread(object obj)
        {
            ToolboxProject project = null;
            _rtu = null;
            if (obj != null)
            {
                object[] param = (object[])obj;
                if (param.Length >= 2)
                {
                    project = param[0] as ToolboxProject;
                    if (param[1] != null)
                    {
                        _rtu = param[1] as Rtu;
                    }
                }
            }

            lock (this)
            {
                _rtuOverlay.Markers.Clear();
                _rtuOverlay.Markers.Add(_findMarker);
                _findMarker.Visible = false;
                _groups.Clear();
            }

            if (obj != null)
            {
                // Polls every 200 ms until the project leaves the Downloading state, so markers
                // are built from the finished RTU list.
                while (project.BusyState == BusyStateId.Downloading)
                {
                    System.Threading.Thread.Sleep(200);
                }
                Rtu found = null;
                foreach (Rtu rtu in project.Rtus)
                {
                    NewMarker(rtu);
                    if (found == null && rtu.HasGeoLocation)
                        found = rtu;
                }

                // The view is refitted only when the project differs from the one shown last;
                // installing the same project again, for example with another RTU selected, keeps
                // the current view.
                if (!object.ReferenceEquals(project, _project))
                {
                    ToolboxApplication.DoInvoke(new System.Windows.Forms.MethodInvoker(this.InvokedInitalMap));
                }
                _project = project;
                // Clearing the field lets the next SetProjectAndRtu call start a new install right
                // away.
                _installProjectThread = null;
            }
        }
        public void InvokedInitalMap()
        {
            // The find marker is always in the overlay after an install, so a count above 1 means
            // at least one RTU marker.
            if (_rtuOverlay.Markers.Count > 1)
            {
                _rtuOverlay.Markers.Remove(_findMarker); // do not rezoom when find is used
                this.mapControl1.ZoomAndCenterMarkers(RTUOVERLAYID);
                // Backs off one level from the fitted zoom so edge markers are not at the border;
                // for example 9 becomes 8, while a fit of 2 gives 1, which is clamped back to
                // MinZoom 2.
                double zoom = mapControl1.Zoom - 1;
                if (zoom < mapControl1.MinZoom)
                    zoom = mapControl1.MinZoom;
                mapControl1.Zoom = zoom;
                _rtuOverlay.Markers.Add(_findMarker); // restore markers
            }
            else
            {
                // With no placed RTUs the map shows a country-wide view at zoom 4.
                mapControl1.Zoom = 4;
                mapControl1.CurrentPosition = CountryLocation.GetLatLong();
            }
        }

        public void RenameMarker(Rtu rtu)
        {
            if (rtu != null)
            {
                GMapMarker mark = GetMarker(rtu);
                if (mark != null)
                    mark.ToolTipText = rtu.Name;
            }
        }
        #endregion
        /// <summary>
        /// Returns null and adds nothing when the RTU is null or has no geolocation.
        /// </summary>
        private GMapMarker NewMarker(Rtu rtu)
        {
            GMapMarker marker = null;
            lock (this)
            {
                if (rtu != null && rtu.HasGeoLocation)
                {
                    int defaultGroup = rtu.Project.DefaultGroupId;
                    GMap.NET.PointLatLng latlong = new GMap.NET.PointLatLng(rtu.Latitude, rtu.Longitude);
                    if (object.ReferenceEquals(rtu, _rtu))
                        marker = new GMapMarkerGoogleRed(latlong);
                    else
                        marker = new GMapMarkerGoogleGreen(latlong);
                    marker.Tag = rtu;
                    marker.ToolTipText = rtu.Number + ":" + rtu.Name;
                    marker.ToolTipMode = GMap.NET.WindowsForms.MarkerTooltipMode.Always;
                    if (rtu.GroupId != defaultGroup)
                    {
                        // IndexOf gives -1 for a new group, and -1 % 14 stays -1 in C#, which
                        // triggers the add; a 15th group gets index 14 % 14 = 0 and shares
                        // CornflowerBlue with the first.
                        int index = _groups.IndexOf(rtu.GroupId) % NUMBRUSHES;
                        if (index < 0)
                        {
                            _groups.Add(rtu.GroupId);
                            index = _groups.IndexOf(rtu.GroupId) % NUMBRUSHES;
                        }
                        Brush temp = _brushes[index];
                        marker.ToolTip.Fill = temp;
                    }
                    _rtuOverlay.Markers.Add(marker);
                    marker.Visible = true;
                }
            }
            return marker;
        }
        public void GotoRtu(Rtu rtu)
        {
            if (rtu != null && rtu.HasGeoLocation)
            {
                GMap.NET.PointLatLng latlong = new GMap.NET.PointLatLng(rtu.Latitude, rtu.Longitude);
                mapControl1.CurrentPosition = latlong;
            }
        }
        public void SetProjectAndRtu(ToolboxProject project, Rtu rtu)
        {
            int tries;
            // Waits up to 20 × 100 ms, about 2 seconds, for a running install; if it is still
            // running, this request is dropped.
            for (tries = 0; _installProjectThread != null && tries < 20; tries++)
                System.Threading.Thread.Sleep(100);
            if (_installProjectThread == null)
            {
                lock (this)
                {
                    object[] param = new object[2];
                    param[0] = project;
                    param[1] = rtu;
                    _installProjectThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(InstallProjectThread));
                    _installProjectThread.Name = "GMapWorkspace.InstallProjectThread";
                    _installProjectThread.Start(param);
                }
            }
        }


        #region Event Handlers
        private void mapControl1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Stored on every button press; PlaceRtuHere and the double-click zoom both use this
            // point.
            _mouseLatLong = mapControl1.FromLocalToLatLng(e.X, e.Y);
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                _placeRtuHereItem.Enabled = _rtu != null;
                // The menu opens 20 pixels up and left of the cursor.
                _contextMenu.Show(mapControl1, e.X - 20, e.Y - 20);
            }
        }

        public void ZoomIn()
        {
            // Recenters on the last mouse-down point before zooming, so a double-click zooms
            // toward where it landed.
            mapControl1.CurrentPosition = _mouseLatLong;
            if (mapControl1.Zoom < mapControl1.MaxZoom)
                mapControl1.Zoom = mapControl1.Zoom + 1;
        }
        public void ZoomOut()
        {
            mapControl1.CurrentPosition = _mouseLatLong;
            if (mapControl1.Zoom > mapControl1.MinZoom)
                mapControl1.Zoom = mapControl1.Zoom - 1;
        }

        private void mapControl1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only Shift held alone zooms out; any other modifier mix, such as Shift+Ctrl, zooms
            // in.
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
                ToolboxApplication.DoInvoke(new System.Windows.Forms.MethodInvoker(this.ZoomOut));
            else
                ToolboxApplication.DoInvoke(new System.Windows.Forms.MethodInvoker(this.ZoomIn));
        }
        private void mapControl1_OnMapZoomChanged()
        {
            // Clamps the map zoom to the bar's range, then copies the whole-number part to the
            // bar; a zoom of 8.6 sets the bar to 8.
            if ((int)(mapControl1.Zoom) < zoomBar.Minimum)
                mapControl1.Zoom = zoomBar.Minimum;
            if ((int)(mapControl1.Zoom) > zoomBar.Maximum)
                mapControl1.Zoom = zoomBar.Maximum;
            if ((int)(mapControl1.Zoom) != zoomBar.Value)
                zoomBar.Value = (int)mapControl1.Zoom;
        }

        private void zoomBar_ValueChanged(object sender, EventArgs e)
        {
            // The inequality checks stop this handler and mapControl1_OnMapZoomChanged from
            // setting each other back and forth.
            if ((int)(mapControl1.Zoom) != zoomBar.Value)
                mapControl1.Zoom = zoomBar.Value;
        }
        #endregion

        private void PlaceRtuHere(object sender, EventArgs e)
        {
            if (_rtu != null)
            {
                // Writes the clicked coordinates into the RTU, then moves its marker, or creates
                // one if it has none yet.
                _rtu.Latitude = _mouseLatLong.Lat;
                _rtu.Longitude = _mouseLatLong.Lng;
                GMapMarker mark = FindMarker(_rtu);
                if (mark == null)
                    mark = NewMarker(_rtu);
                mark.Position = _mouseLatLong;
            }
        }

        /// <summary>
        /// Must equal the length of _brushes, since group indexes are taken modulo this value.
        /// </summary>
        const int NUMBRUSHES = 14;
        /// <summary>
        /// Overlay id shared by the overlay and ZoomAndCenterMarkers, so only this overlay's
        /// markers decide the fitted view.
        /// </summary>
        static string RTUOVERLAYID = "rtuOverlay";
        readonly System.Collections.Generic.List<MapType> _comboMapTypes = new System.Collections.Generic.List<MapType>();
        static readonly System.Drawing.Brush[] _brushes = {Brushes.CornflowerBlue, Brushes.LightSeaGreen, Brushes.LightSalmon,
                                    Brushes.Khaki, Brushes.LightPink, Brushes.LightCyan, Brushes.Plum, Brushes.MediumTurquoise,
                                    Brushes.Tan, Brushes.PaleGreen, Brushes.Ivory, Brushes.Tomato, Brushes.SkyBlue, Brushes.Lavender};

        private System.Windows.Forms.ContextMenuStrip _contextMenu;
        private System.Threading.Thread _installProjectThread;
        private GMap.NET.PointLatLng _mouseLatLong;
        private System.Windows.Forms.ToolStripMenuItem _placeRtuHereItem;
        private ToolboxProject _project;
        private Rtu _rtu;
        private GMapOverlay _rtuOverlay;
        public MapType MapSourceComboValue
        {
            get
            {
                // With nothing selected this reports YahooMap.
                if (mapSourceCombo.SelectedIndex < 0)
                    return MapType.YahooMap;
                return _comboMapTypes[mapSourceCombo.SelectedIndex];
            }
            set
            {
                for (int i = 0; i < _comboMapTypes.Count; i++)
                {
                    if (value == _comboMapTypes[i])
                    {
                        mapSourceCombo.SelectedIndex = i;
                        return;
                    }
                }
                // A MapType missing from the list selects the first entry, Google Map.
                mapSourceCombo.SelectedIndex = 0;
            }
        }

        public MapType MapSource
        {
            get
            {
                return mapControl1.MapType;
            }
            set
            {
                // Changing the combo index raises SelectedIndexChanged, which also sets the map
                // type and stores it in the settings.
                if (this.MapSourceComboValue != value)
                {
                    this.MapSourceComboValue = value;
                }
                mapControl1.MapType = value;
                // The bar's range is read from the control after the source is switched, so it
                // follows the zoom limits the control reports for that source.
                zoomBar.Maximum = mapControl1.MaxZoom;
                zoomBar.Minimum = mapControl1.MinZoom;
            }
        }
    }
}
