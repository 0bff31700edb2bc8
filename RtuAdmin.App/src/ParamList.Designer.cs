using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Properties;

namespace RtuAdmin.App
{
    public class ParamList: UserControl
    {
        private bool _CtrlInitialized;

        private List<ListParData> _ParListConf;

        private List<int> _ParListTypes;

        private List<int> _ParListValues;

        private List<Point> _ParPositions;

        private bool _horizontal = false;

        private IContainer components;

        private ImageList imgList;

        private readonly List<string> _directText = new List<string>();

        public ParamList()
        {
            InitializeComponent();
            CustomInitialize();
        }

        public bool Horizontal
        {
            get => _horizontal;
            set => _horizontal = value;
        }

        public List<int> ParValues => _ParListValues;

        public static string[] GetFreqList()
        {
            return new[] { "Off", "500", "250", "125", "100", "50", "25", "20", "10", "5", "4", "2", "1" };
        }

        public void SetDirectText(int index, string value)
        {
            if (index >= 0 && index < 64)
            {
                while (_directText.Count <= index)
                    _directText.Add("");
                if (_directText[index] != value)
                {
                    _directText[index] = value;
                    Refresh();
                }
            }
        }

        public void SetParConfig(List<ListParData> ParListConf)
        {
            _ParListConf = ParListConf;

            _ParListValues = new List<int>();
            _ParListTypes = new List<int>();
            foreach (var par in _ParListConf)
            {
                _ParListValues.Add(par._InitValue);
                _ParListTypes.Add(-1);
            }

            var curLoc = new Point(0, 0);
            var dy = 26;
            var dx = 0;

            if (_horizontal)
            {
                dy = 0;
                dx = Width / _ParListValues.Count;
            }

            var parCurLoc = new Point(curLoc.X, curLoc.Y);
            _ParPositions = new List<Point>();
            foreach (var par in _ParListConf)
            {
                _ParPositions.Add(parCurLoc);

                switch (par._ParType)
                {
                    case ListParType.ButtonImageText:
                        if (!_horizontal)
                            par._NameCtrl = new Button();
                        break;

                    case ListParType.ButtonText:
                        if (!_horizontal)
                            par._NameCtrl = new Button();
                        par._EnterCtrl = new TextBox();
                        par._EnterCtrl.Location = new Point(parCurLoc.X + 80, parCurLoc.Y + 1);
                        par._EnterCtrl.Size = new Size(60, 23);
                        par._EnterCtrl.Tag = par;
                        ((TextBox)par._EnterCtrl).MaxLength = 5;
                        Controls.Add(par._EnterCtrl);
                        break;

                    case ListParType.ButtonDropdown:
                        if (!_horizontal)
                            par._NameCtrl = new Button();
                        var focusCtrl = new ComboBox();
                        par._EnterCtrl = focusCtrl;
                        focusCtrl.Location = new Point(parCurLoc.X + 80, parCurLoc.Y + 1);
                        focusCtrl.Size = new Size(60, 23);
                        focusCtrl.Tag = par;
                        foreach (var desc in par._dropDownVal)
                            focusCtrl.Items.Add(desc);
                        focusCtrl.DropDownStyle = ComboBoxStyle.DropDownList;
                        if (focusCtrl.Items.Count > 0)
                            focusCtrl.SelectedIndex = 0;
                        Controls.Add(focusCtrl);
                        break;
                }

                if (par._NameCtrl != null)
                {
                    par._NameCtrl.Name = par._Name;
                    par._NameCtrl.Text = par._Name;
                    par._NameCtrl.Tag = par;
                    par._NameCtrl.Click += par_button_Click;
                    par._NameCtrl.Location = parCurLoc;
                    par._NameCtrl.Size = new Size(76, 23);
                    Controls.Add(par._NameCtrl);
                }

                parCurLoc = new Point(parCurLoc.X + dx, parCurLoc.Y + dy);
            }

            _CtrlInitialized = true;
            Invalidate();
        }

        public void SetParValues(List<int> ParListValues)
        {
            var invalidate = false;
            for (var i = 0; i < _ParListValues.Count; i++)
            {
                if (_ParListValues[i] != ParListValues[i])
                {
                    _ParListValues[i] = ParListValues[i];
                    invalidate = true;
                }
            }

            if (invalidate)
                Refresh();
        }

        public void SetParValuesTypes(List<int> ParListValues, List<int> ParListTypes)
        {
            var invalidate = false;
            for (var i = 0; i < _ParListValues.Count; i++)
            {
                if (_ParListValues[i] != ParListValues[i])
                {
                    _ParListValues[i] = ParListValues[i];
                    invalidate = true;
                }

                if (_ParListTypes[i] != ParListTypes[i])
                {
                    _ParListTypes[i] = ParListTypes[i];
                    invalidate = true;
                }
            }

            if (invalidate)
                Refresh();
        }

        private void CustomInitialize()
        {
            DoubleBuffered = true;
            _CtrlInitialized = false;
        }

        private Bitmap GetImage(int ParValue)
        {
            switch (ParValue)
            {
                case 0:
                    return Resources.DigitalOff;
                case 1:
                    return Resources.DigitalOn;
                case -1:
                    return Resources.DigitalUnlit;
                default:
                    return null;
            }
        }

        private void ParamList_Paint(object sender, PaintEventArgs e)
        {
            if (_CtrlInitialized)
            {
                var gr = e.Graphics;

                var width2 = Width / 2;
                var nameWidth = Math.Max(width2, 80);
                var nameW = nameWidth - 4;
                var fnt = new Font("Microsoft Sans Serif", 8f);

                var nameFormat = new StringFormat();
                nameFormat.Alignment = StringAlignment.Near;

                var valueFormat = new StringFormat();
                valueFormat.Alignment = StringAlignment.Center;
                valueFormat.LineAlignment = StringAlignment.Center;

                for (var ind = 0; ind < _ParListConf.Count; ind++)
                {
                    var par = _ParListConf[ind];
                    var parLoc = _ParPositions[ind];
                    var parValue = _ParListValues[ind];
                    var parType = _ParListTypes[ind];

                    var valueX = parLoc.X + nameWidth;
                    var valueW = Width - valueX - 2;

                    switch (par._ParType)
                    {
                        case ListParType.LabelImageText:
                            var dxText = 0;
                            if (!_horizontal)
                            {
                                gr.DrawString(par._Name, fnt, Brushes.Black,
                                    new Rectangle(parLoc.X, parLoc.Y + 5, nameW, 30), nameFormat);
                                dxText = 75;
                            }

                            if (parType == 4 || parType == 5)
                            {
                                var rect4 = new Rectangle(parLoc.X + dxText, parLoc.Y + 3, 60, 19);
                                gr.FillRectangle(Brushes.White, rect4);
                                gr.DrawRectangle(Pens.LightGray, rect4);
                                gr.DrawString(parValue.ToString(), fnt, Brushes.DarkBlue, rect4, valueFormat);
                            }
                            else
                            {
                                if (par._dictVal.ContainsKey(parValue))
                                {
                                    var img = GetImage(parValue);
                                    if (img != null)
                                    {
                                        gr.PixelOffsetMode = PixelOffsetMode.Half;
                                        gr.InterpolationMode = InterpolationMode.NearestNeighbor;
                                        gr.DrawImage(img, new Rectangle(parLoc.X + dxText, parLoc.Y - 4, 32, 32));
                                    }

                                    gr.DrawString(par._dictVal[parValue], fnt, Brushes.DarkBlue,
                                        new Rectangle(parLoc.X + dxText + 35, parLoc.Y + 5, nameW, 23), nameFormat);
                                }
                                else
                                {
                                    if (parValue != -1)
                                    {
                                        gr.PixelOffsetMode = PixelOffsetMode.Half;
                                        gr.InterpolationMode = InterpolationMode.NearestNeighbor;
                                        gr.DrawImage(Resources.DigitalUnlit,
                                            new Rectangle(parLoc.X + dxText, parLoc.Y - 4, 32, 32));
                                        gr.DrawString("ERR", fnt, Brushes.DarkBlue,
                                            new Rectangle(parLoc.X + dxText + 35, parLoc.Y + 5, nameW, 23), nameFormat);
                                    }
                                }
                            }

                            break;

                        case ListParType.ButtonImageText:
                            if (par._dictVal.ContainsKey(parValue))
                            {
                                var imgBtn = GetImage(parValue);
                                if (imgBtn != null)
                                {
                                    gr.PixelOffsetMode = PixelOffsetMode.Half;
                                    gr.InterpolationMode = InterpolationMode.NearestNeighbor;
                                    gr.DrawImage(imgBtn, new Rectangle(parLoc.X + 75, parLoc.Y - 4, 32, 32));
                                }

                                gr.DrawString(par._dictVal[parValue], fnt, Brushes.DarkBlue,
                                    new Rectangle(parLoc.X + 107, parLoc.Y + 5, nameW, 23), nameFormat);
                            }
                            else
                            {
                                if (parValue != -1)
                                {
                                    gr.PixelOffsetMode = PixelOffsetMode.Half;
                                    gr.InterpolationMode = InterpolationMode.NearestNeighbor;
                                    gr.DrawImage(Resources.DigitalUnlit,
                                        new Rectangle(parLoc.X + 75, parLoc.Y - 4, 32, 32));
                                    gr.DrawString("ERR", fnt, Brushes.DarkBlue,
                                        new Rectangle(parLoc.X + 110, parLoc.Y + 5, nameW, 23), nameFormat);
                                }
                            }

                            break;

                        case ListParType.LabelText:
                        case ListParType.LabelDirectText:
                            gr.DrawString(par._Name, fnt, Brushes.Black,
                                new Rectangle(parLoc.X, parLoc.Y + 5, nameW, 30), nameFormat);
                            var strValue = "";

                            switch (par._ParType)
                            {
                                case ListParType.LabelText:
                                    if (par._dictVal.ContainsKey(parValue))
                                        strValue = par._dictVal[parValue];
                                    else if (parValue != -1)
                                        strValue = "ERROR";
                                    break;

                                case ListParType.LabelDirectText:
                                    if (_directText.Count > ind)
                                        strValue = _directText[ind];
                                    break;
                            }

                            gr.DrawRectangle(Pens.LightGray, new Rectangle(valueX, parLoc.Y + 3, valueW, 19));
                            gr.DrawString(strValue, fnt, Brushes.DarkBlue,
                                new Rectangle(valueX, parLoc.Y + 3, valueW, 19), valueFormat);
                            break;
                    }
                }
            }
        }

        private void par_button_Click(object sender, EventArgs e)
        {
            var button = (Control)sender;
            var par = (ListParData)button.Tag;

            switch (par._ParType)
            {
                case ListParType.ButtonImageText:
                    var args = new ListParEventArgs();
                    args.ParNumber = par._ParNumber;
                    OnListParValueChanged(args);
                    break;

                case ListParType.ButtonText:
                case ListParType.ButtonDropdown:
                    var valArgs = new ListParEventArgs();
                    valArgs.ParNumber = par._ParNumber;
                    var strVal = par._EnterCtrl.Text;
                    var parVal = 0;
                    try
                    {
                        parVal = Convert.ToInt32(strVal);
                    }
                    catch (Exception)
                    {
                        parVal = 0;
                    }

                    try
                    {
                        if (parVal < par._ParValLow || parVal > par._ParValHigh)
                            throw new ArgumentException();
                        valArgs.ParValue = parVal;
                        OnListParIntValueChanged(valArgs);
                    }
                    catch
                    {
                        var parentView = ToolboxApplication.RootForm;
                        parentView.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(parentView, "You have entered an invalid channel value.",
                                ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        });
                    }

                    par._EnterCtrl.Text = "";
                    break;
            }
        }

        public event EventHandler<ListParEventArgs> ListParIntValueChanged;

        public event EventHandler<ListParEventArgs> ListParValueChanged;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        protected virtual void OnListParIntValueChanged(ListParEventArgs e)
        {
            var handler = ListParIntValueChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnListParValueChanged(ListParEventArgs e)
        {
            var handler = ListParValueChanged;
            if (handler != null)
                handler(this, e);
        }

        protected void InitializeComponent()
        {
            components = new Container();
            var componentResourceManager = new ComponentResourceManager(typeof(ParamList));
            imgList = new ImageList(components);
            SuspendLayout();
            imgList.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("imgList.ImageStream");
            imgList.TransparentColor = Color.Transparent;
            imgList.Images.SetKeyName(0, "bullet_ball_glass_green.png");
            imgList.Images.SetKeyName(1, "bullet_ball_glass_red.png");
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            DoubleBuffered = true;
            Name = "ParamList";
            Size = new Size(181, 228);
            Paint += ParamList_Paint;
            ResumeLayout(false);
        }
    }
}
