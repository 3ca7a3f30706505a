/*
 * Helpers and small classes for Windows Forms screens: a spinning loading indicator, grid helpers
 * for bound lists, paging and column choice, combo box binding and drawing, text box input
 * helpers, layout helpers that scale or centre a child inside a parent, and validators that report
 * through an ErrorProvider or a Label. The loading indicator is a Control whose Forms timer
 * advances a spoke index and repaints; StartLoading and EndLoading switch it on and off. The
 * paging classes keep page state between calls: DgvPaging passes page requests to a
 * caller-supplied action and learns the outcome through DgvPagingSearchCallback, while
 * DataGridViewWithPaging slices a DataTable it holds. Many helpers work by attaching event
 * handlers, so calling one twice on the same control attaches its handler twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace RALLAZO
{
    using RALLAZO;
    using System.Data;
    using System.IO;
    using static RALLAZO.WinTools.LoadingCircleControl;

    /// <summary>
    /// Outer container; each member is static or a nested type, so nothing here needs a WinTools
    /// instance.
    /// </summary>
    public class WinTools
    {
        /// <summary>
        /// Groups the spinner control, its tool strip host and two static helpers that show and
        /// hide a spinner.
        /// </summary>
        public class LoadingCircleControl
        {
            /// <summary>
            /// A null spinner is ignored, both here and in EndLoading.
            /// </summary>
            public static void StartLoading(LoadingCircle loadingCircle1)
            {
                if (loadingCircle1 == null) return;

                // Application.DoEvents processes the messages already queued before the spinner is
                // shown.
                Application.DoEvents();
                // Setting Active goes through ActiveTimer, which starts the timer and rebuilds the
                // palette with shading.
                loadingCircle1.Visible = loadingCircle1.Active = true;
                Cursor.Current = Cursors.WaitCursor;
                // The control is made square using its larger side, e.g. 30 by 50 becomes 50 by
                // 50.
                int controlSize = Math.Max(loadingCircle1.Width, loadingCircle1.Height);
                loadingCircle1.Width = loadingCircle1.Height = controlSize;
                int innerCircleRadius = (int)(controlSize / 1.17) / 2;
            }
            /// <summary>
            /// Clearing Active stops the timer and rewinds the spinner to its first spoke; the
            /// control is also hidden.
            /// </summary>
            public static void EndLoading(LoadingCircle loadingCircle1)
            {
                if (loadingCircle1 == null) return;

                loadingCircle1.Visible = loadingCircle1.Active = false;
            }

            /// <summary>
            /// Draws NumberSpoke line segments from InnerCircleRadius to OuterCircleRadius around
            /// the control centre. Each timer tick moves the spoke drawn first by one position, and
            /// the palette assigns colours by draw position, so the alpha pattern rotates around
            /// the circle.
            /// </summary>
            public class LoadingCircle : Control
            {                
                #region "Private Variables"
                /// <summary>
                /// Angles are kept in degrees; GetCoordinate divides by NumberOfDegreesInHalfCircle
                /// to turn them into radians.
                /// </summary>
                private const double NumberOfDegreesInCircle = 360.0;
                private const double NumberOfDegreesInHalfCircle = 180.0;
                /// <summary>
                /// Preset geometry: spoke count, thickness and the two radii for each StylePresets
                /// value. The Default set is also used for Custom and as the fallback when a radius
                /// or count field holds zero, or a thickness field holds zero or less.
                /// </summary>
                private const int DefaultInnerCircleRadius = 8;
                private const int DefaultOuterCircleRadius = 10;
                private const int DefaultNumberOfSpoke = 10;
                private const int DefaultSpokeThickness = 4;
                private const int MacOSXInnerCircleRadius = 5;
                private const int MacOSXOuterCircleRadius = 11;
                private const int MacOSXNumberOfSpoke = 12;
                private const int MacOSXSpokeThickness = 2;
                private const int FireFoxInnerCircleRadius = 6;
                private const int FireFoxOuterCircleRadius = 7;
                private const int FireFoxNumberOfSpoke = 9;
                private const int FireFoxSpokeThickness = 4;
                private const int IE7InnerCircleRadius = 8;
                private const int IE7OuterCircleRadius = 9;
                private const int IE7NumberOfSpoke = 24;
                private const int IE7SpokeThickness = 4;

                /// <summary>
                /// A Forms timer, so Tick runs on the UI thread and can call Invalidate directly;
                /// its Interval is exposed as RotationSpeed.
                /// </summary>
                private Timer m_Timer;
                private bool m_IsTimerActive;
                private int m_NumberOfSpoke;
                private int m_SpokeThickness;
                /// <summary>
                /// Index into m_Angles of the spoke drawn first in OnPaint; it cycles from 0 to
                /// m_NumberOfSpoke - 1 and returns to 0 when the timer stops.
                /// </summary>
                private int m_ProgressValue;
                private int m_OuterCircleRadius;
                private int m_InnerCircleRadius;
                private PointF m_CenterPoint;
                private readonly Color DefaultColor = Color.DarkGray;
                private Color m_Color;
                /// <summary>
                /// One colour per draw position, not per angle: OnPaint pairs m_Colors[i] with the
                /// i-th spoke drawn after m_ProgressValue.
                /// </summary>
                private Color[] m_Colors;
                /// <summary>
                /// Spoke angles in degrees, built by GetSpokesAngles.
                /// </summary>
                private double[] m_Angles;
                private StylePresets m_StylePreset;
                #endregion
                #region "Public Properties"
                /// <summary>
                /// Sets the color of spoke.
                /// </summary>
                [TypeConverter(typeof(ColorConverter))]
                [Category("LoadingCircle"), Description("Sets the color of spoke.")]
                public Color Color
                {
                    get { return m_Color; }
                    set
                    {
                        m_Color = value;
                        // The palette holds copies of the Color struct, so it has to be rebuilt
                        // here or the old colour would still be drawn.
                        GenerateColorsPallet();
                        Invalidate();
                    }
                }
                /// <summary>
                /// Gets or sets the radius of outer circle.
                /// </summary>
                [Category("LoadingCircle"), Description("Gets or sets the radius of outer circle.")]
                public int OuterCircleRadius
                {
                    // A zero field is replaced by the default on first read and kept, so this
                    // getter writes state; OnPaint reads the field, not this getter.
                    get 
                    {
                        if (m_OuterCircleRadius == 0)
                            m_OuterCircleRadius = DefaultOuterCircleRadius; 
                        return m_OuterCircleRadius;
                    }
                    set
                    {
                        // Any value is stored as given; a zero is replaced by the default on the
                        // next read.
                        m_OuterCircleRadius = value;
                        Invalidate();
                    }
                }
                /// <summary>
                /// Gets or sets the radius of inner circle.
                /// </summary>
                [Category("LoadingCircle"), Description("Gets or sets the radius of inner circle.")]
                public int InnerCircleRadius
                {
                    get 
                    {
                        if (m_InnerCircleRadius == 0)
                            m_InnerCircleRadius = DefaultInnerCircleRadius; 
                        return m_InnerCircleRadius;
                    }
                    set
                    {
                        m_InnerCircleRadius = value;
                        Invalidate();
                    }
                }
                /// <summary>
                /// Gets or sets the number of spoke.
                /// </summary>
                [Category("LoadingCircle"), Description("Gets or sets the number of spoke.")]
                public int NumberSpoke
                {
                    get 
                    {
                        // A zero count is replaced by the default count the first time the
                        // property is read; GenerateColorsPallet and GetSpokesAngles rely on this
                        // for their array sizes.
                        if (m_NumberOfSpoke == 0)
                            m_NumberOfSpoke = DefaultNumberOfSpoke; 
                        return m_NumberOfSpoke;
                    }
                    // The new count is applied only when it differs and the stored count is
                    // already above zero. Both tables are then rebuilt, because OnPaint loops up
                    // to m_NumberOfSpoke and indexes m_Angles and m_Colors with it.
                    set
                    {
                        if (this.m_NumberOfSpoke != value)
                        {
                            if (this.m_NumberOfSpoke > 0)
                            {
                                this.m_NumberOfSpoke = value;
                                this.GenerateColorsPallet();
                                this.GetSpokesAngles();
                                this.Invalidate();
                            }
                        }
                    }
                }
                /// <summary>
                /// Gets or sets whether the spinner is animating.
                /// </summary>
                [Category("LoadingCircle"), Description("Gets or sets the number of spoke.")]
                public bool Active
                {
                    get { return m_IsTimerActive; }
                    // ActiveTimer starts or stops the timer and rebuilds the palette, since
                    // shading is applied only while active; stopping also rewinds to the first
                    // spoke.
                    set
                    {
                        m_IsTimerActive = value;
                        ActiveTimer();
                    }
                }
                /// <summary>
                /// Gets or sets the thickness of a spoke.
                /// </summary>
                [Category("LoadingCircle"), Description("Gets or sets the thickness of a spoke.")]
                public int SpokeThickness
                {
                    get 
                    {
                        // Zero or negative thickness falls back to the default and is stored.
                        if (m_SpokeThickness <= 0)
                            m_SpokeThickness = DefaultSpokeThickness;
                        return m_SpokeThickness; 
                    }
                    set
                    {
                        m_SpokeThickness = value;
                        Invalidate();
                    }
                }
                /// <summary>
                /// Gets or sets the rotation speed. Higher the slower.
                /// </summary>
                [Category("LoadingCircle"), Description("Gets or sets the rotation speed. Higher the slower.")]
                public int RotationSpeed
                {
                    // Timer interval in milliseconds between spoke steps, so a larger value
                    // rotates more slowly; the setter ignores values of zero or less.
                    get { return m_Timer.Interval; }
                    set
                    {
                        if (value > 0)
                            m_Timer.Interval = value;
                    }
                }
                /// <summary>
                /// Quickly sets the style to one of these presets, or a custom style if desired
                /// </summary>
                [Category("LoadingCircle"), Description("Quickly sets the style to one of these presets, or a custom style if desired"), DefaultValue(StylePresets.Custom)]
                public StylePresets StylePreset
                {
                    get { return m_StylePreset; }
                    set
                    {
                        // Each preset pushes its four constants through SetCircleAppearance, whose
                        // property setters rebuild the tables; Custom applies the Default
                        // constants, so it also overwrites values set one by one before.
                        m_StylePreset = value;
                        switch (m_StylePreset)
                        {
                            case StylePresets.MacOSX:
                                SetCircleAppearance(MacOSXNumberOfSpoke, MacOSXSpokeThickness, MacOSXInnerCircleRadius, MacOSXOuterCircleRadius);
                                break;
                            case StylePresets.Firefox:
                                SetCircleAppearance(FireFoxNumberOfSpoke, FireFoxSpokeThickness, FireFoxInnerCircleRadius, FireFoxOuterCircleRadius);
                                break;
                            case StylePresets.IE7:
                                SetCircleAppearance(IE7NumberOfSpoke, IE7SpokeThickness, IE7InnerCircleRadius, IE7OuterCircleRadius);
                                break;
                            case StylePresets.Custom:
                                SetCircleAppearance(DefaultNumberOfSpoke, DefaultSpokeThickness, DefaultInnerCircleRadius, DefaultOuterCircleRadius);
                                break;
                        }
                    }
                }
                #endregion
                #region "Public Methods"
                /// <summary> 
                /// Constructor to set style
                /// </summary>
                public LoadingCircle()
                {
                    // UserPaint with OptimizedDoubleBuffer makes OnPaint draw into a buffer,
                    // ResizeRedraw repaints the whole control on resize, and
                    // SupportsTransparentBackColor permits a transparent BackColor.
                    SetStyle(ControlStyles.UserPaint, true);
                    SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                    SetStyle(ControlStyles.ResizeRedraw, true);
                    SetStyle(ControlStyles.SupportsTransparentBackColor, true);

                    m_Color = DefaultColor;

                    // m_NumberOfSpoke is still zero here, so the NumberSpoke getter installs the
                    // default of 10 while the palette is built: 10 entries of DarkGray, unshaded
                    // because Active is false, and angles 36, 72, ..., 360.
                    GenerateColorsPallet();
                    GetSpokesAngles();
                    GetControlCenterPoint();

                    m_Timer = new Timer();
                    m_Timer.Tick += new EventHandler(aTimer_Tick);

                    // m_IsTimerActive is still false, so this stops the new timer, sets progress
                    // to 0 and builds the unshaded palette.
                    ActiveTimer();

                    // The centre is cached in m_CenterPoint, so it is recalculated on each resize
                    // before ResizeRedraw repaints.
                    Resize += new EventHandler(LoadingCircle_Resize);
                }
                /// <summary>
                /// Event Handler for control resize, used to recalculate center point.
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void LoadingCircle_Resize(object sender, EventArgs e)
                {
                    GetControlCenterPoint();
                }
                /// <summary>
                /// Timer Event Handler (Rotating the control)
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                private void aTimer_Tick(object sender, EventArgs e)
                {
                    // Advances the first-drawn spoke by one and wraps, e.g. with 10 spokes 9
                    // becomes 0; the modulo uses the field, so the count has to be above zero
                    // while the timer runs.
                    m_ProgressValue = ++m_ProgressValue % m_NumberOfSpoke;
                    Invalidate();
                }
                protected override void OnPaint(PaintEventArgs e)
                {
                    // With no spokes nothing is drawn, but base painting still runs.
                    if (m_NumberOfSpoke > 0)
                    {
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        int intCurrentValue = m_ProgressValue;

                        // Draws each spoke once, starting at angle index m_ProgressValue and
                        // wrapping: with 10 spokes and progress 7, angle indices 7, 8, 9, 0, ...,
                        // 6 receive colours 0 to 9.
                        for (int intTimes = 0; intTimes < m_NumberOfSpoke; intTimes++)
                        {
                            intCurrentValue = intCurrentValue % m_NumberOfSpoke;

                            // Each spoke runs along one angle from the inner to the outer radius,
                            // using the fields rather than the defaulting getters.
                            DrawLine(e.Graphics, GetCoordinate(m_CenterPoint, m_InnerCircleRadius, m_Angles[intCurrentValue]),
                                GetCoordinate(m_CenterPoint, m_OuterCircleRadius, m_Angles[intCurrentValue]), m_Colors[intTimes], m_SpokeThickness);
                            intCurrentValue++;
                        }
                    }

                    base.OnPaint(e);
                }
                public override Size GetPreferredSize(Size proposedSize)
                {
                    // Only the width is computed, as twice the sum of outer radius and thickness,
                    // e.g. (10 + 4) * 2 = 28; the proposed height comes back unchanged.
                    proposedSize.Width = (m_OuterCircleRadius + m_SpokeThickness) * 2;
                    return proposedSize;
                }
                #endregion
                #region "Private Methods"
                /// <summary>
                /// Keeps the red, green and blue channels and uses the second argument as the alpha
                /// channel, so a smaller value gives a fainter spoke; the byte counter in the
                /// caller keeps it within 0 to 255.
                /// </summary>
                private Color Darken(Color _objColor, int _intPercent)
                {
                    int R = _objColor.R;
                    int G = _objColor.G;
                    int B = _objColor.B;

                    return Color.FromArgb(_intPercent, Math.Min(R, 255), Math.Min(G, 255), Math.Min(B, 255));
                }
                private void GenerateColorsPallet()
                {
                    // The field count is passed as _intNbSpoke while the array size comes from the
                    // NumberSpoke property, which may first replace a zero field with the default.
                    m_Colors = GenerateColorsPallet(m_Color, Active, m_NumberOfSpoke);
                }
                /// <summary>
                /// Position 0 always gets the unmodified colour. While shading, positions below
                /// NumberSpoke - _intNbSpoke also keep it, and the rest get rising alpha values;
                /// when not shading, every entry is the plain colour.
                /// </summary>
                private Color[] GenerateColorsPallet(Color _objColor, bool _blnShadeColor, int _intNbSpoke)
                {
                    Color[] objTempColor = new Color[NumberSpoke];

                    // The step is 255 / count in integer division: 10 spokes give 25, so positions
                    // 1 to 9 get alpha 25, 50, ..., 225, and (count - 1) * step never exceeds 255,
                    // so the byte counter never wraps.
                    byte intStep = (byte)(255 / NumberSpoke);
                    byte intColorStepCounter = 0;

                    for (int intTimes = 0; intTimes < NumberSpoke; intTimes++)
                    {
                        if (_blnShadeColor)
                        {
                            if (intTimes == 0 || intTimes < NumberSpoke - _intNbSpoke)
                                objTempColor[intTimes] = _objColor;
                            else
                            {
                                intColorStepCounter += intStep;

                                if (intColorStepCounter > 255)
                                    intColorStepCounter = 255;

                                objTempColor[intTimes] = Darken(_objColor, intColorStepCounter);
                            }
                        }
                        else
                        {
                            objTempColor[intTimes] = _objColor;
                        }
                    }
                    return objTempColor;
                }
                private void GetControlCenterPoint()
                {
                    m_CenterPoint = GetControlCenterPoint(this);
                }
                private PointF GetControlCenterPoint(Control _objControl)
                {
                    // Integer halves of width and height with Y one pixel higher: a 50 by 50
                    // control gives (25, 24).
                    return new PointF(((_objControl.Width) / 2), ((_objControl.Height) / 2) - 1);
                }
                private void DrawLine(Graphics _objGraphics, PointF _objPointOne, PointF _objPointTwo, Color _objColor, int _intLineThickness)
                {
                    // A pen is created per spoke and disposed right after drawing; round caps give
                    // each spoke rounded ends.
                    using (Pen objPenLine = new Pen(_objColor, _intLineThickness))
                    {
                        objPenLine.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        objPenLine.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                        _objGraphics.DrawLine(objPenLine, _objPointOne, _objPointTwo);
                    }
                }
                /// <summary>
                /// Turns the angle from degrees into radians and steps the radius along it from the
                /// centre. Screen Y grows downward, so rising angles go clockwise: 90 degrees with
                /// radius 10 around (25, 24) gives (25, 34).
                /// </summary>
                private PointF GetCoordinate(PointF _objCircleCenter, int _intRadius, double _dblAngle)
                {
                    double dblDegreeToRadianRatio = Math.PI * _dblAngle / NumberOfDegreesInHalfCircle;

                    return new PointF(_objCircleCenter.X + _intRadius * (float)Math.Cos(dblDegreeToRadianRatio), _objCircleCenter.Y + _intRadius * (float)Math.Sin(dblDegreeToRadianRatio));
                }
                private void GetSpokesAngles()
                {
                    m_Angles = GetSpokesAngles(NumberSpoke);
                }
                /// <summary>
                /// Angles are 360 / count apart and start one step past zero: 10 spokes give 36,
                /// 72, ..., 360, the last one lying at the same place as 0 degrees.
                /// </summary>
                private double[] GetSpokesAngles(int _intNumberSpoke)
                {

                    double[] objAnglesPallet = new double[_intNumberSpoke];
                    double dblExactAngle = NumberOfDegreesInCircle / _intNumberSpoke;

                    for (int intTimes = 0; intTimes < _intNumberSpoke; intTimes++)
                        objAnglesPallet[intTimes] = (intTimes == 0) ? dblExactAngle : objAnglesPallet[intTimes - 1] + dblExactAngle;

                    return objAnglesPallet;
                }
                private void ActiveTimer()
                {
                    if (m_IsTimerActive)
                        m_Timer.Start();
                    else
                    {
                        m_Timer.Stop();
                        // The next start therefore begins at angle index 0.
                        m_ProgressValue = 0;
                    }

                    GenerateColorsPallet();
                    Invalidate();
                }
                #endregion
                #region "Methods name set"

                public enum StylePresets
                {
                    MacOSX,
                    Firefox,
                    IE7,
                    Custom
                }



                /// <summary>
                /// Goes through the property setters, so NumberSpoke's rules apply: an unchanged
                /// count, or a stored count of zero, leaves the tables as they are while the radii
                /// and thickness still change.
                /// </summary>
                public void SetCircleAppearance(int numberSpoke, int spokeThickness, int innerCircleRadius, int outerCircleRadius)
                {
                    this.NumberSpoke = numberSpoke;
                    this.SpokeThickness = spokeThickness;
                    this.InnerCircleRadius = innerCircleRadius;
                    this.OuterCircleRadius = outerCircleRadius;
                    this.Invalidate();

                }
                #endregion
                protected override void Dispose(bool disposing)
                {
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    // The timer is disposed together with the control when disposing is true,
                    // before base disposal runs.
                    if (disposing)
                        m_Timer.Dispose();
                    base.Dispose(disposing);
                }
                #region 組件設計工具產生的程式碼

                private System.ComponentModel.IContainer components = null;
                #endregion
            }
            /// <summary>
            /// Hosts a new LoadingCircle as a tool strip item; the designer attribute makes it
            /// available for every kind of tool strip in the designer.
            /// </summary>
            [System.Windows.Forms.Design.ToolStripItemDesignerAvailability(System.Windows.Forms.Design.ToolStripItemDesignerAvailability.All)]
            public class LoadingCircleToolStripMenuItem : ToolStripControlHost
            {
                [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
                [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
                public LoadingCircle LoadingCircleControl
                {
                    // Returns the hosted control; the as cast gives null only if the hosted
                    // Control is not a LoadingCircle.
                    get { return this.Control as LoadingCircle; }
                }


                public LoadingCircleToolStripMenuItem()
                    : base(new LoadingCircle())
                {

                }

                public override System.Drawing.Size GetPreferredSize(System.Drawing.Size constrainingSize)
                {
                    // The item's size comes from the spinner, so its width follows
                    // (OuterCircleRadius + SpokeThickness) * 2.
                    return LoadingCircleControl.GetPreferredSize(constrainingSize);
                }

                protected override void OnSubscribeControlEvents(Control control)
                {
                    base.OnSubscribeControlEvents(control);
                }

                protected override void OnUnsubscribeControlEvents(Control control)
                {
                    base.OnUnsubscribeControlEvents(control);
                }
            }
        }
        public class DataGridViewTool
        {
            /// <summary>
            /// Attaches a new handler on each call. The action runs only for content clicks in a
            /// button column and skips the header row, whose RowIndex is -1.
            /// </summary>
            public static void CellButtonClick(global::Bunifu.Framework.UI.BunifuCustomDataGrid dgv, Action<object, DataGridViewCellEventArgs> action)
            {
                dgv.CellContentClick += new DataGridViewCellEventHandler((sender, cellevent) =>
                {
                    var dgvInternal = (DataGridView)sender;
                    if (dgvInternal.Columns[cellevent.ColumnIndex] is DataGridViewButtonColumn
                          && cellevent.RowIndex >= 0)
                    {
                        action.Invoke(sender, cellevent);
                    }
                });
            }
            /// <summary>
            /// DataSource has to be a BindingSource whose DataSource is a List&lt;SourceType&gt;,
            /// otherwise a cast throws. The bound list itself is returned, and a grid with no rows
            /// returns null.
            /// </summary>
            public static List<SourceType> GetDataSourceBinded<SourceType>(DataGridView dgv)
            {
                if (dgv.RowCount > 0)
                {
                    var bs = ((BindingSource)dgv.DataSource);
                    var last_data_source = (List<SourceType>)bs.DataSource;
                    return last_data_source;
                }
                else
                {
                    return null;
                }
            }
            /// <summary>
            /// Reuses the grid's BindingSource and list when one is bound, otherwise starts a new
            /// list and BindingSource; the returned list is the one now bound.
            /// </summary>
            public static List<SourceType> InsertDataSourceItem<SourceType>(DataGridView dgv, SourceType item)
            {
                var last_data_source = new List<SourceType>();
                var bs = new BindingSource();
                if (dgv.DataSource != null)
                {
                    bs = (BindingSource)dgv.DataSource;
                    last_data_source = (List<SourceType>)bs.DataSource;
                }

                last_data_source.Add(item);

                bs.DataSource = last_data_source;
                dgv.DataSource = bs;
                // A plain List raises no change events, so ResetBindings makes the grid re-read
                // the items; false means the columns are unchanged.
                bs.ResetBindings(false);

                return last_data_source;
            }
            /// <summary>
            /// Builds a new list without the item at position row_index, e.g. [a, b, c] with 1
            /// gives [a, c]; an index out of range removes nothing. With no DataSource the grid is
            /// untouched and an empty list is returned.
            /// </summary>
            public static List<SourceType> DeleteDataSourceItem<SourceType>(DataGridView dgv, int row_index)
            {
                var last_data_source = new List<SourceType>();
                var new_data_source = new List<SourceType>();
                var bs = new BindingSource();
                if (dgv.DataSource != null)
                {
                    bs = (BindingSource)dgv.DataSource;
                    last_data_source = (List<SourceType>)bs.DataSource;
                    int index = 0;
                    foreach (var item in last_data_source)
                    {
                        if (index++ == row_index)
                        {
                            continue;
                        }
                        else
                            new_data_source.Add(item);
                    }

                    bs.DataSource = new_data_source;
                    dgv.DataSource = bs;
                    bs.ResetBindings(false);
                }

                return new_data_source;
            }
            /// <summary>
            /// Reads rows through Convertor.DGVSourceToDataTable and
            /// Convertor.ConvertDataTableToList instead of casting the binding; a grid with no rows
            /// returns null.
            /// </summary>
            public static List<SourceType> GetDataTableSourceBinded<SourceType>(DataGridView dgv)
            {
                if (dgv.RowCount > 0)
                {
                    var dt = Convertor.DGVSourceToDataTable(dgv);
                    var last_data_source = Convertor.ConvertDataTableToList<SourceType>(dt);
                    return last_data_source;
                }
                else
                {
                    return null;
                }
            }
            /// <summary>
            /// Casts each selected row's cell in column_name to T, in the collection's order; for
            /// value types this is an unboxing cast, so T must match the stored type exactly.
            /// </summary>
            public static List<T> GetColumnList<T>(DataGridViewSelectedRowCollection dgv_rows, string column_name)
            {
                var list = new List<T>();
                foreach (DataGridViewRow row in dgv_rows)
                {
                    list.Add((T)row.Cells[column_name].Value);
                }
                return list;
            }
            /// <summary>
            /// Drives paging whose data is fetched elsewhere: each link calls DgvSearchAction with
            /// a page number and page size, and the current page and total only become known when
            /// the search reports them through DgvPagingSearchCallback.
            /// </summary>
            public class DgvPaging
            {
                TextBox tbPageNo;
                Label lblRecordOfAll;
                Label lblTotalPage;
                LinkLabel llNext;
                LinkLabel llLastPage;
                LinkLabel llFirstPage;
                LinkLabel llPrevious;
                LinkLabel llGoTo;
                int default_page_size;
                
                /// <summary>
                /// Receives the page number and the page size; every link passes default_page_size.
                /// </summary>
                Action<int, int?> DgvSearchAction;

                /// <summary>
                /// Last page and total page count reported through DgvPagingSearchCallback; both
                /// are 0 until the first report, so Next would then request page 1.
                /// </summary>
                int PageStart, PageCount;

                public DgvPaging(TextBox tbPageNo_,
                    Label lblRecordOfAll_,
                    Label lblTotalPage_,
                    LinkLabel llNext_,
                    LinkLabel llLastPage_,
                    LinkLabel llFirstPage_,
                    LinkLabel llPrevious_,
                    LinkLabel llGoTo_,
                    int default_page_size_,
                    Action<int, int?> DgvSearchAction_
                )
                {
                    tbPageNo = tbPageNo_;
                    lblRecordOfAll = lblRecordOfAll_;
                    lblTotalPage = lblTotalPage_;
                    llNext = llNext_;
                    llLastPage = llLastPage_;
                    llFirstPage = llFirstPage_;
                    llPrevious = llPrevious_;
                    llGoTo = llGoTo_;
                    default_page_size = default_page_size_;


                    // Each link is wired once, here, for the lifetime of this object.
                    llFirstPage.LinkClicked += new LinkLabelLinkClickedEventHandler(llFirstPage_LinkClicked);
                    llPrevious.LinkClicked += new LinkLabelLinkClickedEventHandler(llPrevious_LinkClicked);
                    llNext.LinkClicked += new LinkLabelLinkClickedEventHandler(llNext_LinkClicked);
                    llLastPage.LinkClicked += new LinkLabelLinkClickedEventHandler(llLastPage_LinkClicked);
                    llGoTo.LinkClicked += new LinkLabelLinkClickedEventHandler(llGoTo_LinkClicked);

                    this.DgvSearchAction = DgvSearchAction_;
                }

                /// <summary>
                /// Stores the reported page and total and refreshes the page box, the record label
                /// and the page-count label. Next and Last are disabled on the last page, e.g. page
                /// 3 of 3; First and Previous are toggled separately by DgvPagingSearchAction.
                /// </summary>
                public void DgvPagingSearchCallback(int page_start_, int row_count, int count_all, int page_count_)
                {
                    this.PageStart = page_start_;
                    this.PageCount = page_count_;
                    tbPageNo.Text = PageStart.ToString();
                    lblRecordOfAll.Text = string.Format("نمایش {0} از {1}", row_count, count_all);
                    lblTotalPage.Text = string.Format("از {0}", PageCount);

                    if (PageCount == PageStart)
                        llLastPage.Enabled = llNext.Enabled = false;
                    else
                        llLastPage.Enabled = llNext.Enabled = true;
                }
                /// <summary>
                /// Only toggles First and Previous, disabled on page 1 and enabled otherwise; it
                /// requests no data.
                /// </summary>
                public void DgvPagingSearchAction(int page_start)
                {
                    if (page_start == 1)
                        llPrevious.Enabled = llFirstPage.Enabled = false;
                    else
                        llPrevious.Enabled = llFirstPage.Enabled = true;
                }

                private void llFirstPage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
                {                   
                    DgvSearchAction.Invoke(1, default_page_size);
                }
                private void llPrevious_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
                {
                    // Relative to the page last reported through DgvPagingSearchCallback, as Next
                    // is.
                    DgvSearchAction.Invoke(this.PageStart - 1, default_page_size);
                }
                private void llNext_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
                {
                    DgvSearchAction.Invoke(this.PageStart + 1, default_page_size);
                }
                private void llLastPage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
                {
                    DgvSearchAction.Invoke(this.PageCount, default_page_size);
                }
                private void llGoTo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
                {
                    // Text that is not an integer is ignored. A number above PageCount is
                    // rewritten to PageCount and retried once.
                    if (!int.TryParse(tbPageNo.Text, out var pgSize)) return;
                    // After the rewrite the text equals PageCount, so the recursive call takes the
                    // else branch.
                    if (pgSize > PageCount)
                    {
                        tbPageNo.Text = PageCount.ToString();
                        llGoTo_LinkClicked(tbPageNo, e);
                    }
                    else
                        DgvSearchAction.Invoke(pgSize, default_page_size);
                }

            }
            /// <summary>
            /// Keeps a full DataTable and binds one page of it at a time to the grid as a new
            /// DataTable; _CurrentPage is the 1-based page on screen. DataBind has to run before
            /// the navigation controls are clicked, since their handlers read DataSource.
            /// </summary>
            public class DataGridViewWithPaging
            {

                private int _Width; private int _Height;                
                /// <summary>
                /// Rows per page, 10 by default; it is read at every navigation, so changing it
                /// moves page boundaries without resetting _CurrentPage.
                /// </summary>
                public int PageSize
                {
                    get
                    {
                        return _PateSize;
                    }
                    set
                    {
                        _PateSize = value;
                    }
                }
                System.Data.DataTable _DataSource;
                public System.Data.DataTable DataSource
                {
                    get
                    {
                        return _DataSource;
                    }
                    set
                    {
                        _DataSource = value;
                    }
                }
                int _CurrentPage = 1;

                string _FirstButtonText = string.Empty;
                string _LastButtonText = string.Empty;
                string _PreviousButtonText = string.Empty;
                string _NextButtonText = string.Empty;
                int _PateSize = 10;
                
                TextBox txtPaging= new TextBox();
                DataGridView dataGridView1= new DataGridView();
                
                /// <summary>
                /// A null navigation control is not wired, and a null tbpaging_ means no page text
                /// is written.
                /// </summary>
                public DataGridViewWithPaging(DataGridView dgv, Control controlFirst_, Control controlPrevious_,  Control controlNext_,  Control controlLast_, TextBox tbpaging_)
                {
                    dataGridView1 = dgv;
                    if (controlFirst_!=null)
                    controlFirst_.Click+=new EventHandler(btnFirst_Click);
                    if (controlPrevious_ != null)
                        controlPrevious_.Click += new EventHandler(btnPrevious_Click);
                    if (controlNext_ != null)
                        controlNext_.Click += new EventHandler(btnNext_Click);
                    if (controlLast_ != null)
                        controlLast_.Click += new EventHandler(btnLast_Click);

                    txtPaging = tbpaging_;
                }
                /// <summary>
                /// Copies the rows at positions from PageSize * (pageNumber - 1) up to but not
                /// including that plus PageSize: with 25 rows, PageSize 10 and page 3 the start is
                /// 20 and rows 20 to 24 are copied.
                /// </summary>
                private System.Data.DataTable ShowData(int pageNumber)
                {
                    System.Data.DataTable dt = new System.Data.DataTable();
                    int startIndex = PageSize * (pageNumber - 1);
                    var rows = DataSource.AsEnumerable().Where((s, k) => k >= startIndex && k < (startIndex + PageSize));
                    foreach (System.Data.DataColumn nCol in DataSource.Columns)
                    {
                        // Columns are created by name only, so each has the default type, string.
                        dt.Columns.Add(nCol.ColumnName);
                    }
                    foreach (System.Data.DataRow nRow in rows)
                    {
                        dt.ImportRow(nRow);
                    }
                    if (txtPaging!=null)
                    txtPaging.Text = string.Format("Page {0} Of {1} Pages", pageNumber, Math.Max(1, (DataSource.Rows.Count + PageSize - 1) / PageSize));
                    return dt;
                }

                public void DataBind(System.Data.DataTable dataTable)
                {
                    // New data always starts again at page 1.
                    DataSource = dataTable;
                    _CurrentPage = 1;
                    dataGridView1.DataSource = ShowData(1);
                }
                
                public void DataBind<T>(List<T> list)
                {
                    // The list becomes a DataTable through
                    // Convertor.IEnumerableToDatatable.CopyToDataTable and is then paged like a
                    // DataTable.
                    var dt = Convertor.IEnumerableToDatatable.CopyToDataTable<T>(list);

                    var bs = new BindingSource();

                    DataSource = dt;
                    _CurrentPage = 1;
                    dataGridView1.DataSource = ShowData(1);
                }
                
                private void DataGridViewWithPaging_Load(object sender, EventArgs e)
                {
                    
                }




                private void btnFirst_Click(object sender, EventArgs e)
                {

                    // On page 1 a message box is shown and nothing is rebound; btnPrevious_Click
                    // keeps the same rule.
                    if (_CurrentPage == 1)
                    {
                        System.Windows.Forms.MessageBox.Show("You are already on First Page.");
                    }
                    else
                    {
                        _CurrentPage = 1;
                        dataGridView1.DataSource = ShowData(_CurrentPage);
                    }
                }

                private void btnPrevious_Click(object sender, EventArgs e)
                {
                    if (_CurrentPage == 1)
                    {
                        System.Windows.Forms.MessageBox.Show("You are already on First page, you can not go to previous of First page.");
                    }
                    else
                    {
                        _CurrentPage = _CurrentPage - 1;
                        dataGridView1.DataSource = ShowData(_CurrentPage);
                    }
                }

                private void btnNext_Click(object sender, EventArgs e)
                {
                    // Uses the same page count as ShowData, so with 3 pages a click on page 3 only
                    // shows the message.
                    int LastPage = Math.Max(1, (DataSource.Rows.Count + PageSize - 1) / PageSize);
                    if (_CurrentPage == LastPage)
                    {
                        System.Windows.Forms.MessageBox.Show("You are already on Last page, you can not go to next page of Last page.");
                    }
                    else
                    {
                        _CurrentPage = _CurrentPage + 1;
                        dataGridView1.DataSource = ShowData(_CurrentPage);
                    }
                }

                private void btnLast_Click(object sender, EventArgs e)
                {
                    // The old page is kept to detect a jump that changes nothing; _CurrentPage is
                    // assigned the last page either way.
                    int _TempPage = _CurrentPage;

                    _CurrentPage = Math.Max(1, (DataSource.Rows.Count + PageSize - 1) / PageSize);

                    if (_TempPage == _CurrentPage)
                    {
                        System.Windows.Forms.MessageBox.Show("You are already on Last Page.");
                    }
                    else
                    {
                        dataGridView1.DataSource = ShowData(_CurrentPage);
                    }
                }
            }
            public class DataGridViewColumnSelector
            {
                /// <summary>
                /// Helper class that add column selector feature to DataGridView.
                /// This will add a right-click popup menu that allows user to select which column to view in the DataGridView.
                /// 
                /// Supports two modes:
                /// 
                /// (1) Select any DataGridView cell in the DataGridView you want to add 
                ///     Column Selector feature to, and you can select from the popup menu
                ///     which columns to display.
                /// 
                /// (2) Select only the top-left corner of the DataGridView to bring up
                ///     the popup menu with column selector.
                /// </summary>
                private DataGridView mDataGridView = null;
                /// <summary>
                /// Height cap and width of the popup list in pixels, read each time the popup
                /// opens.
                /// </summary>
                public int PopupMaxHeight = 300;
                public int PopupWidth = 200;
                /// <summary>
                /// Control whose Click opens the popup in ControlClick mode; assigned only when the
                /// constructor receives one.
                /// </summary>
                public Control control_to_show_popup;
                PopupType popup_type;
                public DataGridView DataGridView
                {
                    get { return mDataGridView; }
                    set
                    {
                        // Moves the click handler from the old grid to the new one; removing with
                        // a new delegate works because delegates compare equal by target and
                        // method.
                        if (mDataGridView != null)
                            mDataGridView.CellMouseClick -= new DataGridViewCellMouseEventHandler(mDataGridView_CellMouseClick);

                        mDataGridView = value;

                        if (mDataGridView != null)
                            mDataGridView.CellMouseClick += new DataGridViewCellMouseEventHandler(mDataGridView_CellMouseClick);
                    }
                }
                CheckedListBox mCheckedListBox;
                ToolStripDropDown mPopup;


                private void mDataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
                {
                    bool showColumnSelector = false;

                    // AllCells opens on a right click anywhere, TopCorner only on a right click at
                    // row -1 and column -1, the top-left header cell, and ControlClick never opens
                    // from the grid.
                    switch (popup_type)
                    {
                        case PopupType.AllCells:
                            showColumnSelector = e.Button == System.Windows.Forms.MouseButtons.Right;
                            break;
                        case PopupType.TopCorner:
                            showColumnSelector = e.Button == System.Windows.Forms.MouseButtons.Right && e.RowIndex == -1 && e.ColumnIndex == -1;
                            break;
                        case PopupType.ControlClick:
                            showColumnSelector = false;
                            break;
                    }

                    if (showColumnSelector)
                    {
                        ShowPopUp(e);
                    }
                }

                /// <summary>
                /// e is null in ControlClick mode, where only control_to_show_popup is read.
                /// </summary>
                private void ShowPopUp(DataGridViewCellMouseEventArgs e)
                {
                    int x = 0;
                    int y = 0;
                    Point position;

                    if (popup_type == PopupType.ControlClick)
                    {
                        x = control_to_show_popup.Location.X;
                        y = control_to_show_popup.Location.Y;
                        // Location is in the parent's coordinates, so it goes to screen
                        // coordinates and then into the grid's, giving a grid-relative point like
                        // the other branch.
                        position = mDataGridView.PointToClient(control_to_show_popup.Parent.PointToScreen(new Point(x, y)));
                    }
                    else
                    {
                        x = e.X;
                        y = e.Y;

                        // In right-to-left layout the grid width is added to x.
                        if (mDataGridView.RightToLeft == RightToLeft.Yes)
                            x += mDataGridView.Width;

                        position = new Point(x, y);
                    }

                       

                    // The list is rebuilt on every open from the grid's columns in order, each
                    // checked if visible, so a list index equals a column index.
                    mCheckedListBox.Items.Clear();

                    foreach (DataGridViewColumn column in mDataGridView.Columns)
                    {
                        mCheckedListBox.Items.Add(column.HeaderText, column.Visible);
                    }

                    // Allows 16 pixels per item plus 7 and caps it: 10 columns give 167, 25
                    // columns give 407, cut to the default 300.
                    int desiredHeight = mCheckedListBox.Items.Count * 16 + 7;
                    mCheckedListBox.Height = (desiredHeight < PopupMaxHeight ? desiredHeight : PopupMaxHeight);
                    mCheckedListBox.Width = PopupWidth;

                    // The grid-relative point is turned into screen coordinates for the drop-down.
                    mPopup.Show(mDataGridView.PointToScreen(position));
                }
                
                public DataGridViewColumnSelector(DataGridView dgv, PopupType popup_type_, Control control_to_show_popup_ = null)
                {
                    // The list sits in a ToolStripControlHost inside a ToolStripDropDown, both
                    // with padding cleared and the host's AutoSize off; CheckOnClick toggles an
                    // item with a single click.
                    mCheckedListBox = new CheckedListBox();
                    mCheckedListBox.CheckOnClick = true;

                    mCheckedListBox.ItemCheck += new ItemCheckEventHandler(mCheckedListBox_ItemCheck);

                    ToolStripControlHost mHost = new ToolStripControlHost(mCheckedListBox);
                    mHost.Padding = Padding.Empty;
                    mHost.Margin = Padding.Empty;
                    mHost.AutoSize = false;

                    mPopup = new ToolStripDropDown();
                    mPopup.Padding = Padding.Empty;
                    mPopup.Items.Add(mHost);

                    // Assigning through the property subscribes to the grid's CellMouseClick.
                    DataGridView = dgv;
                    popup_type = popup_type_;
                    SetControlClickPopup(control_to_show_popup_);
                }

                private void SetControlClickPopup(Control control_to_show_popup_)
                {
                    // Without a control nothing is wired, so in ControlClick mode the popup then
                    // has no way to open.
                    if (control_to_show_popup_ == null)
                        return;
                    control_to_show_popup = control_to_show_popup_;
                    control_to_show_popup.Click += new EventHandler(control_to_show_popup_Click);
                }

                private void control_to_show_popup_Click(object sender, EventArgs e)
                {
                    ShowPopUp(null);
                }

                private void mCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
                {
                    // ItemCheck fires before the check state changes, so the new state comes from
                    // e.NewValue.
                    mDataGridView.Columns[e.Index].Visible = (e.NewValue == CheckState.Checked);
                }

                public enum PopupType
                {
                    AllCells,
                    TopCorner,
                    ControlClick
                }
            }
        }
        public class ComboTool
        {


            /// <summary>
            /// Owner drawing is switched on so ItemHeight takes effect. The new item height
            /// averages two estimates for the target: height scaled by the ItemHeight-to-Height
            /// ratio, and height less the fixed gap between Height and ItemHeight.
            /// </summary>
            public static void MakeComboBoxSizable(ComboBox cb, int height, Padding pad)
            {
                cb.DrawMode = DrawMode.OwnerDrawFixed;


                decimal ItemHeightBaseOnRatio;

                ItemHeightBaseOnRatio = Decimal.Divide(cb.Height, cb.ItemHeight);

                decimal x = Decimal.Divide(height, ItemHeightBaseOnRatio);

                int ControlToItemHeightConst = cb.Height - cb.ItemHeight;

                int height_ = height - ControlToItemHeightConst;

                // Height 21, ItemHeight 15 and a target of 40 give ratio 1.4, x = 28.57, gap 6,
                // height_ = 34, average 31.29, truncated to 31.
                int item_height = Decimal.ToInt32(Decimal.Divide(x + height_, 2));

                cb.ItemHeight = (int)Decimal.ToInt32(item_height);
                cb.Margin = pad;

            }

            public class ComboItem
            {
                public string Text { get; set; }
                public object Value { get; set; }
            }



            /// <summary>
            /// Switches to owner drawing and attaches cbxDesign_DrawItem, which centres each item;
            /// every call adds the handler again.
            /// </summary>
            public static void Align(ComboBox cbKalaGroup)
            {
                cbKalaGroup.DrawMode = DrawMode.OwnerDrawFixed;
                cbKalaGroup.DrawItem += new System.Windows.Forms.DrawItemEventHandler(cbxDesign_DrawItem);
            }


            /// <summary>
            /// Items are drawn from the item's own ToString, not through DisplayMember.
            /// </summary>
            private static void cbxDesign_DrawItem(Object sender, System.Windows.Forms.DrawItemEventArgs e)
            {
                System.Windows.Forms.ComboBox cbx = sender as System.Windows.Forms.ComboBox;
                if (cbx != null)
                {
                    // Draw the default background
                    e.DrawBackground();

                    // The ComboBox is empty, so we are finished
                    if (e.Index < 0)
                    {
                        return;
                    }

                    // Set the string alignment.  Choices are Center, Near and Far
                    using System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Center;

                    // Set the Brush to ComboBox ForeColor to maintain any ComboBox color settings
                    // Assumes Brush is solid
                    using System.Drawing.Brush fore_brush = new SolidBrush(cbx.ForeColor);
                    // A selected item switches to the system highlight brush, which is not created
                    // here and is not disposed; only fore_brush is.
                    System.Drawing.Brush brush = fore_brush;

                    // If drawing highlighted selection, change brush
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        brush = SystemBrushes.HighlightText;

                    // Draw the string
                    e.Graphics.DrawString(cbx.Items[e.Index].ToString(), cbx.Font, brush, e.Bounds, sf);
                }
            }


            public static void ComboBoxDataBind(ComboBox cb, object[] array_list)
            {
                // DataSource is cleared first so the new DisplayMember and ValueMember are set
                // while nothing is bound; the array items are then shown and valued through their
                // key and value members.
                cb.DataSource = null;
                cb.DisplayMember = "key";
                cb.ValueMember = "value";
                cb.DataSource = array_list;
            }
            /// <summary>
            /// Binds the dictionary entries, each a KeyValuePair&lt;string, string&gt;, showing
            /// their Value; GetKeyValue casts the selected entry back.
            /// </summary>
            public static void LoadComboWithDic(ComboBox cb , Dictionary<string, string> comboSource)
            {
                cb.DataSource = new BindingSource(comboSource, null);
                cb.DisplayMember = "value";
            }
            public static void LoadComboWithDic(ComboBox cb, List<KeyValuePair<string, string>> comboSource)
            {
                cb.DataSource = new BindingSource(comboSource, null);
                cb.DisplayMember = "value";
            }
            /// <summary>
            /// Returns default(KeyValuePair) when nothing is selected, so for strings both Key and
            /// Value are null; a selected item of another type makes the cast throw.
            /// </summary>
            public static KeyValuePair<T1, T2> GetKeyValue<T1, T2>(ComboBox cb)
            {
                var kv = new KeyValuePair<T1, T2>();
                if (cb.SelectedItem == null)
                    return kv;

                kv = (KeyValuePair<T1, T2>)cb.SelectedItem;

                return kv;
            }
            public static KeyValuePair<string, string> GetKeyValue(ComboBox cb)
            {
                return GetKeyValue<string , string>(cb);
            }

        }
        public class NavigatorTools
        {
            /// <summary>
            /// Enables the navigator and every item on it.
            /// </summary>
            public NavigatorTools(BindingNavigator bn)
            {
                bn.Enabled = true;
                foreach (ToolStripItem item in bn.Items)
                {
                    item.Enabled = true;
                }
            }
            /// <summary>
            /// item_to_show_all.Text set to the number of pages for all row_raws result
            /// item_to_show_current.Text set to the current number page showing result
            /// </summary>
            /// <param name="dgv"></param>
            /// <param name="item_to_show_all"></param>
            /// <param name="item_to_show_current"></param>
            /// <param name="isForward"></param>
            /// <param name="count"></param>
            public void LoadNumbersFromDgv(DataGridView dgv, ToolStripItem item_to_show_all, ToolStripItem item_to_show_current, bool? isForward, int count)
            {
                // The grid's Tag must hold the total row count as text; a null Tag leaves both
                // items unchanged, and text that is not an integer makes int.Parse throw.
                var tg = dgv.Tag;
                if (tg == null)
                    return;

                var all_data_count = int.Parse(tg.ToString());
                // Total pages is total / count rounded up: 45 rows at 10 per page give 5.
                item_to_show_all.Text = Math.Ceiling(Decimal.Divide(all_data_count, count)).ToString();
                int cur_num = 1;

                // An empty current item becomes 1 and is not moved. Otherwise isForward true steps
                // up to the total, false steps down to 1 and null keeps the number, so page 5 of 5
                // stays 5 when moving forward.
                if (!string.IsNullOrWhiteSpace(item_to_show_current.Text))
                {
                    cur_num = int.Parse(item_to_show_current.Text);

                    if (isForward != null)
                        if (isForward.Value == true)
                        {
                            if (cur_num < int.Parse(item_to_show_all.Text))
                                cur_num += 1;
                        }
                        else
                        {
                            if (cur_num > 1)
                                cur_num -= 1;
                        }
                     
                }

                

                item_to_show_current.Text = cur_num.ToString();
            }
        }
        public class TextBoxTool
        {
            /// <summary>
            /// Returns an empty string when nothing has been typed, even though the mask shows
            /// literals or prompts, e.g. an untouched date mask gives no slashes; otherwise the
            /// text in the box's own TextMaskFormat. The original format is restored before
            /// returning.
            /// </summary>
            public static string GetRawStringMaskedTextBox(MaskedTextBox control)
            {
                var result = "";
                var maskFormat = control.TextMaskFormat;
                control.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;
                if (control.Text.Any())
                    control.TextMaskFormat = maskFormat;

                result = control.Text; 
                control.TextMaskFormat = maskFormat;
                    

                return result;
            }
            /// <summary>
            /// Adds a KeyDown handler per call; Enter clicks the button through PerformClick.
            /// </summary>
            public static void RaiseButtonClickOnEnter(TextBox tb, Button btn)
            {
                tb.KeyDown += (s, e) => tb_raise_click(s, e, btn);
            }
            private static void tb_raise_click(object sender, KeyEventArgs e, Button btn)
            {
                if (e.KeyCode == Keys.Return)
                {
                    btn.PerformClick();
                }
            }
            public class DigitSeperation
            {
                /// <summary>
                /// Separators come from the culture current when the class is first used and are
                /// not read again.
                /// </summary>
                static string sep = System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
                static string dec = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                public static void Enable3DigitSeperation(params TextBox[] tb_list) 
                {
                    foreach (var tb in tb_list)
                    {
                        tb.TextChanged += new EventHandler(tb_TextChanged);
                    }
                }

                /// <summary>
                /// Strips group separators, parses in the current culture and rewrites the number
                /// with group separators and up to 8 decimals, e.g. 1234567 becomes 1,234,567 where
                /// the separator is a comma.
                /// </summary>
                private static void tb_TextChanged(object sender, EventArgs e)
                {
                    var tb = sender as TextBox;
                    string orgTxt = tb.Text.Replace(sep, "");
                    double number;
                    // Text that ends in the decimal separator, or in a zero after it, is left as typed
                    // so that decimals can be entered.
                    if (double.TryParse(orgTxt, out number) && !(orgTxt.EndsWith(dec) || orgTxt.Contains(dec) && orgTxt.EndsWith("0")))
                    {
                        // The handler is detached while Text is set, since setting Text raises
                        // TextChanged again; the caret is then moved to the end, as setting Text
                        // resets it.
                        tb.TextChanged -= new EventHandler(tb_TextChanged);
                        string fmt = "{0:#,##0.########}";
                        string newTxt = string.Format(fmt, number);
                        tb.Text = newTxt;
                        tb.SelectionStart = tb.Text.Length;
                        tb.TextChanged += new EventHandler(tb_TextChanged);
                    }
                }
            }

        }
        public class Media
        {
            /// <summary>
            /// Averages the horizontal and vertical DPI of a Graphics created for the control, e.g.
            /// 120 and 96 give 108; the out parameters return each axis, and the Graphics is
            /// disposed on return.
            /// </summary>
            public static float GetScreenDpi(Control control, out float dpiX, out float dpiY)
            {
                using System.Drawing.Graphics graphics = control.CreateGraphics();
                dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
                return (dpiX + dpiY) / 2;
            }
            /// <summary>
            /// Same average without the separate axes.
            /// </summary>
            public static float GetScreenDpi(Control control)
            {
                float dpiX, dpiY;
                using System.Drawing.Graphics graphics = control.CreateGraphics();
                dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
                return (dpiX + dpiY) / 2;
            }

            /// <summary>
            /// Copies the screen pixels under the form's bounds, so anything overlapping the form
            /// is captured too; Location is used as screen coordinates, which holds for a top-level
            /// form. The caller owns the returned Bitmap; both Graphics objects are disposed here.
            /// </summary>
            public static System.Drawing.Image CaptureScreen(Form form)
            {
                using Graphics myGraphics = form.CreateGraphics();
                Size s = form.Size;
                Image memoryImage = new Bitmap(s.Width, s.Height, myGraphics);
                using Graphics memoryGraphics = Graphics.FromImage(memoryImage);
                memoryGraphics.CopyFromScreen(form.Location, Point.Empty, s);
                return memoryImage;
            }
        }
        /// <summary>
        /// Lists files matching the pattern, drops any whose path ends with an entry of
        /// file_not_searching and returns the first remaining name without its extension: Tool.exe
        /// and Tool.Helper.exe with the exclusion Helper.exe give Tool. If nothing remains,
        /// default_app_name is used and also loses any extension.
        /// </summary>
        public static string GetAppName(string default_app_name, string folder_containing_exe_path, List<string> file_not_searching, string app_extention_pattern = "*.exe")
        {

            string appName = default_app_name;
            var names = Directory.GetFiles(folder_containing_exe_path, app_extention_pattern).Select(x => x);
            //remove any wrong search
            foreach (var item in file_not_searching)
            {
                // The query is deferred, but each foreach iteration has its own item variable, so
                // every Where keeps its own suffix.
                names = names.Where(name => !name.EndsWith(item));
            }

            appName = (Path.GetFileNameWithoutExtension(names.DefaultIfEmpty(default_app_name).FirstOrDefault()).ToString());

            return appName;
        }
        
        /// <summary>
        /// Creates a T through its public parameterless constructor and copies each public writable
        /// instance property of T, skipping WindowTarget. Properties are those of T, not of the
        /// runtime type of controlToClone, so a subclass's extra properties are not copied and the
        /// result is a T.
        /// </summary>
        public static T CloneControl<T>(T controlToClone)
            where T : Control
        {
            PropertyInfo[] controlProperties = typeof(T)
                .GetProperties(BindingFlags.Public | BindingFlags.Instance);

            T instance = Activator.CreateInstance<T>();

            foreach (PropertyInfo propInfo in controlProperties)
            {
                if (propInfo.CanWrite)
                {
                    if (propInfo.Name != "WindowTarget")
                        propInfo.SetValue(instance, propInfo.GetValue(controlToClone, null), null);
                }
            }
            return instance;
        }
        /// <summary>
        /// Setting Font to null makes the child use its parent's font once added; clear_parent
        /// empties the parent's collection before the child is added.
        /// </summary>
        public static void AddChildToParentControls(Control parent, Control child, bool reset_child_font = false, bool clear_parent = true)
        {
            if (reset_child_font)
                child.Font = null;

            if (clear_parent)
                parent.Controls.Clear();

            parent.Controls.Add(child);
        }
        /// <summary>
        /// Same as AddChildToParentControls, but the child is centred by AliagnChildToParent before
        /// it is added, using the parent's ClientSize and the child's current Size.
        /// </summary>
        public static void AddChildToParentControlsAliagn(Control parent, Control child, bool reset_child_font = false, bool clear_parent = true, AliagnType aliagn_type = AliagnType.All)
        {
            if (reset_child_font)
                child.Font = null;

            if (clear_parent)
                parent.Controls.Clear();

            AliagnChildToParent(parent, child, aliagn_type);

            parent.Controls.Add(child);
        }

        /// <summary>
        /// Scales the child's font by how much larger the parent is than the child, then centres
        /// and adds it. A parent of 800 by 600 and a child of 400 by 200 give factors 2 and 3; All
        /// averages them to 2.5, so a 10 pt font becomes 25 pt with font_factor 1.
        /// </summary>
        public static void AddChildToParentControlsZoomAndAliagn(Control parent, Control child, decimal font_factor = 1,
                                                                    bool use_parent_font_family = false, bool use_parent_font_size = false, 
                                                                    bool reset_child_font = false,
                                                                    AliagnType aliagn_type = AliagnType.All, bool clear_parent = true) 
        {
            FontFamily childFontFamily = child.Font.FontFamily;
            FontStyle childFontStyle = child.Font.Style;
            float childSize = child.Font.Size;

            // The parent's style is taken together with its family.
            if (use_parent_font_family)
            {
                childFontFamily = parent.Font.FontFamily;
                childFontStyle = parent.Font.Style;
            }

            if (use_parent_font_size)
            {
                childSize = parent.Font.Size;
            }


            // If the chosen family lacks the style, the first available of Regular, Bold, Italic
            // and Underline is used, else Strikeout.
            if (!childFontFamily.IsStyleAvailable(childFontStyle))
                childFontStyle = (FontStyle)(childFontFamily.IsStyleAvailable(FontStyle.Regular) ? FontStyle.Regular :
                                childFontFamily.IsStyleAvailable(FontStyle.Bold) ? FontStyle.Bold :
                                childFontFamily.IsStyleAvailable(FontStyle.Italic) ? FontStyle.Italic :
                                childFontFamily.IsStyleAvailable(FontStyle.Underline) ? FontStyle.Underline :
                                FontStyle.Strikeout);


            decimal widthFactor = decimal.Divide(parent.Width, child.Width);
            decimal heightFactor = decimal.Divide(parent.Height, child.Height);
            decimal factor = default;
            switch (aliagn_type)
            {
                case AliagnType.Width:
                    factor = widthFactor;
                    break;
                case AliagnType.Height:
                    factor = heightFactor;
                    break;
                case AliagnType.All:
                    factor = (widthFactor + heightFactor) / 2;
                    break;
                default:
                    break;
            }
            // font_factor applies on top, e.g. 0.8 turns 2.5 into 2.
            factor *= font_factor;

            child.Font = new Font(childFontFamily, childSize * (float)factor, childFontStyle);

            AddChildToParentControlsAliagn(parent, child, reset_child_font, clear_parent, aliagn_type);
        }
        /// <summary>
        /// Scales like AddChildToParentControlsZoomAndAliagn with AliagnType.All, but the child is
        /// only resized and centred, not added to the parent.
        /// </summary>
        public static void ChildToParentControlsZoomAndAliagn(Control parent, Control child, decimal font_factor = 1 , bool use_parent_font_family = false , bool use_parent_font_size = false ,bool reset_child_font = false)
        {
            FontFamily childFontFamily = child.Font.FontFamily;
            FontStyle childFontStyle = child.Font.Style;
            float childSize = child.Font.Size;

            if (use_parent_font_family)
            {
                childFontFamily = parent.Font.FontFamily;
                childFontStyle = parent.Font.Style;
            }

            if (use_parent_font_size)
            {
                childSize = parent.Font.Size;
            }


            if (!childFontFamily.IsStyleAvailable(childFontStyle))
                childFontStyle = (FontStyle)(childFontFamily.IsStyleAvailable(FontStyle.Regular) ? FontStyle.Regular :
                                childFontFamily.IsStyleAvailable(FontStyle.Bold) ? FontStyle.Bold :
                                childFontFamily.IsStyleAvailable(FontStyle.Italic) ? FontStyle.Italic :
                                childFontFamily.IsStyleAvailable(FontStyle.Underline) ? FontStyle.Underline :
                                FontStyle.Strikeout);


            decimal widthFactor = Decimal.Divide(parent.Width, child.Width);
            decimal heightFactor = Decimal.Divide(parent.Height, child.Height);
            decimal factor = (widthFactor + heightFactor) / 2;
            factor *= font_factor;

            child.Font = new Font(childFontFamily, childSize * (float)factor, childFontStyle);

            AliagnChildToParent(parent, child);
        }
        public enum AliagnType { Width ,  Height ,  All}
        /// <summary>
        /// Centres on the chosen axis with integer halves: a client width of 800 and a child width
        /// of 300 give X = 400 - 150 = 250. Anchor None then keeps the child at the same relative
        /// position when the parent resizes.
        /// </summary>
        public static void AliagnChildToParent(Control parent, Control child, AliagnType aliagn_type = AliagnType.All)
        {
            switch (aliagn_type)
            {
                case AliagnType.Width:
                    child.Location = new Point(parent.ClientSize.Width / 2 - child.Size.Width / 2, child.Location.Y);
                    break;
                case AliagnType.Height:
                    child.Location = new Point(child.Location.X, parent.ClientSize.Height / 2 - child.Size.Height / 2);
                    break;
                case AliagnType.All:
                    child.Location = new Point(parent.ClientSize.Width / 2 - child.Size.Width / 2, parent.ClientSize.Height / 2 - child.Size.Height / 2);
                    break;
                default:
                    break;
            }

            child.Anchor = AnchorStyles.None;
        }

        /// <summary>
        /// Sizes the child to fractions of the parent's outer Width and Height, rounded down: 0.5
        /// of 801 gives 400.
        /// </summary>
        public static void AdjustChildToParent(Control parent_form, Control child, double child_width_relative, double child_height_relative)
        {
            int parent_width = parent_form.Width;
            int parent_height = parent_form.Height;

            child.Width = int.Parse(Math.Floor((child_width_relative * parent_width)).ToString());
            child.Height = int.Parse(Math.Floor((child_height_relative * parent_height)).ToString());

        }
        /// <summary>
        /// Same sizing, then centres the child on both axes.
        /// </summary>
        public static void AdjustAndAliagnChildToParent(Control parent_form, Control child, double child_width_relative, double child_height_relative)
        {
            int parent_width = parent_form.Width;
            int parent_height = parent_form.Height;

            child.Width = int.Parse(Math.Floor((child_width_relative * parent_width)).ToString());
            child.Height = int.Parse(Math.Floor((child_height_relative * parent_height)).ToString());

            AliagnChildToParent(parent_form, child);
        }

        /// <summary>
        /// Rebuilds lblError.Text from scratch and returns true only if no message was added. Each
        /// blank control in fieldNotNull adds a message naming it by its Tag; each non-blank box in
        /// tbMobile must have 11 characters starting with 0, so a 10-character entry adds a message
        /// and a blank one is skipped.
        /// </summary>
        public static bool ValidationInLabel(Label lblError, List<Control> fieldNotNull = null, List<TextBox> tbMobile = null)
        {
            lblError.Text = string.Empty;
            if (fieldNotNull != null)
            {
                foreach (var item in fieldNotNull)
                {
                    if (string.IsNullOrWhiteSpace(item.Text))
                        lblError.Text += " فیلد " + item.Tag?.ToString() + " اجباری است. ";
                }
            }

            if (tbMobile != null)
            {
                foreach (var item in tbMobile)
                {
                    if (string.IsNullOrWhiteSpace(item.Text))
                        continue;
                    // Substring(0, 1) always has a character here, since blank text was skipped
                    // above.
                    if (item.Text.Substring(0, 1) != "0" || item.Text.Length != 11)
                        lblError.Text += " فیلد " + item.Tag?.ToString() + " اشتباه است. ";
                }

            }

            return string.IsNullOrWhiteSpace(lblError.Text);
        }

        /// <summary>
        /// Form that sizes itself so its client area is width_ by height_, centres on the screen
        /// and shows user_control centred inside.
        /// </summary>
        public class Modal : Form
        {
            public FormBorderSizes GetFormBorderSizes(Form form)
            {
                // Border widths are the gaps between the form's screen bounds and its client
                // rectangle mapped to the screen; top includes the caption bar.
                Rectangle clientRect = form.RectangleToScreen(form.ClientRectangle);
                FormBorderSizes f = new FormBorderSizes()
                {
                    top = (clientRect.Top - form.Top),
                    bottom = (form.Bottom - clientRect.Bottom),
                    left = (clientRect.Left - form.Left),
                    right = (form.Right - clientRect.Right)
                };

                return f;
            }
            public Modal(Control user_control, string title, int width_ = 1000, int height_ = 500, Color? back_color = null)
            {
                this.Text = title;

                // Borders are measured on this form before it is resized and added to the
                // requested client size: with 8-pixel side borders a width_ of 1000 gives Width
                // 1016.
                FormBorderSizes f = GetFormBorderSizes(this);

                if (back_color != null)
                    this.BackColor = back_color.Value;

                this.Width = width_ + f.right + f.left;
                this.Height = height_ + f.top + f.bottom;

                this.StartPosition = FormStartPosition.CenterScreen;
                this.CenterToScreen();
                // The control is added after sizing, so centring uses the final client size;
                // existing controls are cleared first.
                WinTools.AddChildToParentControlsAliagn(this, user_control);
            }

          
            public struct FormBorderSizes
            {
                public int top;
                public int bottom;
                public int left;
                public int right;

            }
        }

        /// <summary>
        /// Attaches validation handlers to controls and reports failures through the shared
        /// ErrorProvider. force_cancel decides whether a failed check sets e.Cancel, which keeps
        /// focus on the failing control.
        /// </summary>
        public class UserControlValidation : UserControl
        {
            private ErrorProvider errorProvider1;
            Control user_control;
            private bool force_cancel = true;

            public UserControlValidation(Control uc, ErrorProvider errorProvider, bool force_cancel_)
            {
                this.errorProvider1 = errorProvider;
                this.user_control = uc;
                force_cancel = force_cancel_;
            }


            /// <summary>
            /// Each value selects the handlers ControlValidation attaches; for types with a
            /// Validating check, its Description text is the message passed to the ErrorProvider
            /// through ClassManagement.GetEnumDescription.
            /// </summary>
            public enum ErrorTypes 
            {
                [System.ComponentModel.Description("اجباری")]
                NotNull = 1,

                [System.ComponentModel.Description("11 رقمی شروع با صفر")]
                MobilePattern = 2,

                [System.ComponentModel.Description("اجباری و 11 رقمی شروع با صفر")]
                NotNull_MobilePattern = 3,

                [System.ComponentModel.Description("فرمت اشتباه")]
                MaskDatePattern = 4,

                [System.ComponentModel.Description("عدد اعشاری مجاز است")]
                DecimalInput = 5,

                [System.ComponentModel.Description("عدد اعشاری اجباری است")]
                DecimalInput_NotNull = 6,

                [System.ComponentModel.Description("عدد صحیح اجباری است")]
                IntegerInput_NotNull = 7,

                [System.ComponentModel.Description("ایمیل صحیح اجباری است")]
                EmailPattern_NotNull = 8,

                [System.ComponentModel.Description("عدد صحیح")]
                IntegerInput = 9


            };
            /// <param name="controls">recieve control in the desired taborder that should get checked</param>
            /// <returns>bool pure</returns>
            public bool CheckAllField(List<Control> controls = null)
            {
                // force_cancel is forced on for the run and restored at the end. With a list, each
                // control is focused in order, which runs Validating on the one being left; a
                // failing control cancels the move and keeps focus, and Validate then checks it.
                // Without a list, ValidateChildren checks every enabled child. A user_control that
                // is neither a UserControl nor a Form gives false.
                bool result = false;
                bool oldstate = force_cancel;
                force_cancel = true;

                if (controls != null)
                {
                    foreach (var item in controls)
                        item.Focus();

                    if (this.user_control is UserControl)
                        result = (this.user_control as UserControl).Validate();
                    else if (this.user_control is Form)
                        result = (this.user_control as Form).Validate();
                }
                else
                {
                    if (this.user_control is UserControl)
                        result = (this.user_control as UserControl).ValidateChildren(ValidationConstraints.Enabled);
                    else if (this.user_control is Form)
                        result = (this.user_control as Form).ValidateChildren(ValidationConstraints.Enabled);
                }

                force_cancel = oldstate;
                return result;
            }
            /// <summary>
            /// Sets the icon position and padding for the control, then attaches handlers for the
            /// chosen type; calling it again on the same control adds handlers rather than
            /// replacing them. A value outside the enum attaches nothing.
            /// </summary>
            public void ControlValidation(Control control, ErrorTypes error_type, ErrorIconAlignment error_position = ErrorIconAlignment.MiddleRight, int padding = 0)
            {
                errorProvider1.SetIconAlignment(control, error_position);
                errorProvider1.SetIconPadding(control, padding);

                switch (error_type)
                {
                    case ErrorTypes.NotNull:
                        control.Validating += new CancelEventHandler(not_null_Validating);
                        break;
                    case ErrorTypes.MobilePattern:
                        control.Validating += new CancelEventHandler(mobile_pattern_Validating);
                        control.KeyPress += new KeyPressEventHandler(number_input_KeyPress);
                        break;
                    case ErrorTypes.NotNull_MobilePattern:
                        control.Validating += new CancelEventHandler(not_null_mobile_pattern_Validating);
                        control.KeyPress += new KeyPressEventHandler(number_input_KeyPress);
                        break;
                    case ErrorTypes.MaskDatePattern:
                        control.Validating += new CancelEventHandler(mask_date_pattern_Validating);
                        break;
                    case ErrorTypes.DecimalInput:
                        control.KeyPress += new KeyPressEventHandler(decimal_input_KeyPress);
                        break;
                    case ErrorTypes.DecimalInput_NotNull:
                        control.KeyPress += new KeyPressEventHandler(decimal_input_KeyPress);
                        control.Validating += new CancelEventHandler(not_null_Validating);
                        break;
                    case ErrorTypes.IntegerInput_NotNull:
                        control.KeyPress += new KeyPressEventHandler(integer_input_KeyPress);
                        control.Validating += new CancelEventHandler(not_null_Validating);
                        break;
                    case ErrorTypes.IntegerInput:
                        control.KeyPress += new KeyPressEventHandler(integer_input_KeyPress);
                        break;
                    case ErrorTypes.EmailPattern_NotNull:
                        control.Validating += new CancelEventHandler(not_null_email_pattern_Validating);
                        break;
                    default:
                        break;
                }


            }

            /// <summary>
            /// (char)8 is Backspace, which stays allowed; any other non-digit is swallowed by
            /// setting Handled.
            /// </summary>
            private void number_input_KeyPress(object sender, KeyPressEventArgs e)
            {
                if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != (char)8)
                {
                    e.Handled = true;
                }
            }
            /// <summary>
            /// Allows digits, Backspace and one '/', a second '/' being refused when the text
            /// already has one; sender is read as a TextBox for that check.
            /// </summary>
            private void decimal_input_KeyPress(object sender, KeyPressEventArgs e)
            {
                if (((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != (char)8) && e.KeyChar != '/')
                {
                    e.Handled = true;
                }
                else
                    if (e.KeyChar == '/')
                    if ((sender as TextBox).Text.IndexOf(e.KeyChar) != -1)
                        e.Handled = true;
            }
            /// <summary>
            /// Same digit-and-Backspace filter as number_input_KeyPress.
            /// </summary>
            private void integer_input_KeyPress(object sender, KeyPressEventArgs e)
            {
                if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != (char)8)
                {
                    e.Handled = true;
                }
            }

            private void mask_date_pattern_Validating(object sender, CancelEventArgs e)
            {
                var c = sender as System.Windows.Forms.MaskedTextBox;

                DateTime d;


                // Blank input passes and clears the error, because its raw text without prompts
                // and literals is empty; otherwise the displayed text must parse as a DateTime in
                // the current culture.
                if (WinTools.TextBoxTool.GetRawStringMaskedTextBox(c).Any())
                    if (!DateTime.TryParse(c.Text, out d))
                    {
                        // When force_cancel is false the error icon is still set but focus is free
                        // to move on.
                        e.Cancel = this.force_cancel;
                        string error = ClassManagement.GetEnumDescription(ErrorTypes.MaskDatePattern);
                        errorProvider1.SetError(c, error);
                        return;
                    }

                errorProvider1.SetError(c, "");
            }

            private void not_null_mobile_pattern_Validating(object sender, CancelEventArgs e)
            {
                var c = sender as Control;
                // The empty and length checks come first, so Substring(0, 1) only ever sees
                // 11-character text.
                bool cond = (!c.Text.Any() || c.Text.Length != 11 || c.Text.Substring(0, 1) != "0");
                if (cond)
                {
                    e.Cancel = this.force_cancel;
                    string error = ClassManagement.GetEnumDescription(ErrorTypes.NotNull_MobilePattern);
                    errorProvider1.SetError(c, error);
                }
                else
                    errorProvider1.SetError(c, "");

            }

            private void not_null_email_pattern_Validating(object sender, CancelEventArgs e)
            {
                var c = sender as Control;
                // Empty text fails before Convertor.IsValidEmail is reached.
                bool cond = (!c.Text.Any() || !Convertor.IsValidEmail(c.Text));
                if (cond)
                {
                    e.Cancel = this.force_cancel;
                    string error = ClassManagement.GetEnumDescription(ErrorTypes.EmailPattern_NotNull);
                    errorProvider1.SetError(c, error);
                }
                else
                    errorProvider1.SetError(c, "");
            }
            private void mobile_pattern_Validating(object sender, CancelEventArgs e)
            {
                var c = sender as Control;
                // Empty text passes; non-empty text must have 11 characters starting with 0.
                if (c.Text.Any())
                    if (c.Text.Length != 11 || c.Text.Substring(0, 1) != "0")
                    {
                        e.Cancel = this.force_cancel;
                        string error = ClassManagement.GetEnumDescription(ErrorTypes.MobilePattern);
                        errorProvider1.SetError(c, error);
                        return;
                    }

                errorProvider1.SetError(c, "");
            }
            private void not_null_Validating(object sender, CancelEventArgs e)
            {
                var c = sender as Control;
                // Trim makes whitespace-only text count as empty.
                if (c.Text.Trim() == "")
                {
                    e.Cancel = this.force_cancel;
                    string error = ClassManagement.GetEnumDescription(ErrorTypes.NotNull);
                    errorProvider1.SetError(c, error);
                }
                else
                    errorProvider1.SetError(c, "");
            }
        }
    }
}
