/*
 * Draws a vertical color legend as a WPF user control. RangeList holds one ColorRange per color,
 * with index 0 at the top holding the highest values. Each redraw clears the inner grid and
 * rebuilds it either as one continuous gradient or as stacked solid bands, with value labels
 * unless the mode is classification. Most edits (clicking a band, the context menu, NumColors
 * changes) build a new color array and assign it to Colors, whose change callback refills
 * RangeList, spreads MinRangeValue..MaxRangeValue evenly over the entries through
 * FindNewRangeValues and calls UpdateRamp. Changing the range limits or ShowPercent rebalances and
 * redraws the same way, and every redraw copies the top and bottom colors into MaxColor and
 * MinColor.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Windows.Features.PointCloud.PointCloudColorMapping
{
    /// <summary>
    /// The control's only child is a Grid with one row per color entry; all drawn visuals live in
    /// that grid and are thrown away on every redraw.
    /// </summary>
    public class ColorRamp: UserControl
    {
        /// <summary>
        /// Only kClassification changes behavior in this class: it hides value labels and makes
        /// hover and left clicks on bands do nothing.
        /// </summary>
        public enum RampType
        {
            kElevation,
            kIntensity,
            kClassification
        }

        private Grid grid;

        /// <summary>
        /// Shared by every value label drawn in both modes.
        /// </summary>
        private static Thickness LabelPadding = new Thickness(5, 1, 5, 1);

        /// <summary>
        /// One entry per color, top of the ramp first, starting with two default entries.
        /// OnColorsChanged clears and refills this list in place, while ReplaceColorList swaps in a
        /// different list object.
        /// </summary>
        public List<ColorRange> RangeList = new List<ColorRange>() { new ColorRange(), new ColorRange() };

        /// <summary>
        /// Context menu headers. The position in this list selects the action in MenuClick (0 edit,
        /// 1 insert, 2 delete, 3 reverse, 4 re-ramp), and GetMenu enables items 1 and 2 by the same
        /// positions. The order must therefore stay as it is, and the five strings must differ,
        /// because lookup goes through IndexOf.
        /// </summary>
        private List<string> menu_items = new List<string> { Features.PointCloudColorMapping.PointCloudColorMapping.EditColor , Features.PointCloudColorMapping.PointCloudColorMapping.AddColor , Features.PointCloudColorMapping.PointCloudColorMapping.DeleteColor , Features.PointCloudColorMapping.PointCloudColorMapping.ReverseColorOrder , Features.PointCloudColorMapping.PointCloudColorMapping.RerampColors };

        public ColorRamp()
        {
            Init();
        }

        protected void Init()
        {
            // Every drawing method adds to and clears this same grid, which is the control's
            // content.
            grid = new Grid();
            this.AddChild(grid);
            Focusable = true;
        }

        /// <summary>
        /// A negative or past-the-end index appends, and an index equal to Count also lands at the
        /// end through Insert. Only the list changes: nothing is redrawn and Colors is not updated.
        /// </summary>
        public void AddListItem(ColorRange range, int AtIndex = -1)
        {
            if (AtIndex < 0 || AtIndex > RangeList.Count())
            {
                RangeList.Add(range);
            }
            else
            {
                RangeList.Insert(AtIndex, range);
            }
        }
        /// <summary>
        /// Out-of-range indices are ignored. The entry is copied out, changed and written back,
        /// then the ramp is redrawn. Unlike SelectColor, this edits RangeList directly and leaves
        /// the Colors array as it was.
        /// </summary>
        public void ReplaceColor(Color color, int AtIndex)
        {            
            if (AtIndex < 0 || AtIndex >= RangeList.Count())
            {
                return ;
            }

            ColorRange new_color_range = RangeList[AtIndex];
            new_color_range.RangeColor = color;

            RangeList[AtIndex] = new_color_range;

            UpdateRamp();            
        }


        /// <summary>
        /// Clears the current list, adopts NewList, then assigns Colors from it. That assignment
        /// runs OnColorsChanged, which clears NewList, refills it with new entries built from the
        /// colors, recomputes their ranges and redraws.
        /// </summary>
        public void ReplaceColorList(List<ColorRange> NewList)
        {
            ClearColorList();
            RangeList = NewList;
            Colors = RangeList.Select(oo =>  oo.RangeColor).ToArray();
        }

        public void ClearColorList()
        {
            RangeList.Clear();
        }

        /// <summary>
        /// Redraws from scratch in gradient or band mode per IsGradient. It then publishes the top
        /// entry's color as MaxColor and the bottom entry's as MinColor, matching index 0 holding
        /// the highest values.
        /// </summary>
        public void UpdateRamp()
        {
            if (RangeList == null)
                return;
             
            RemoveRamp();

            if (IsGradient)
            {
                SetRampGradient();
            }
            else
            {
                SetRampSegmented();
            }

            if (RangeList.Count > 0)
            {
                MaxColor = RangeList[0].RangeColor;
                MinColor = RangeList[RangeList.Count - 1].RangeColor;
            }
        }

        /// <summary>
        /// Gradient mode stacks three layers in the grid. A solid rectangle per entry sits at
        /// z-index 1 and carries the hover, click and menu handling. One gradient rectangle
        /// spanning all rows sits at z-index 2 and ignores hit testing so the mouse reaches the
        /// bands beneath. Labels sit at z-index 3.
        /// </summary>
        protected void SetRampGradient()
        {
            //Saves the whole ramp.
            Rectangle rect_ramp = new Rectangle();

            rect_ramp.Width = Width;
            rect_ramp.Height = Height;

            // One grid row per entry, so a rectangle's row number equals its RangeList index; the
            // click and menu handlers rely on this.
            for (int i = 0; i < RangeList.Count; i++)
            {
                RowDefinition row = new RowDefinition();
                grid.RowDefinitions.Add(row);
                ColorRange range = RangeList[i];
                FindNewRangeValues(ref range, i);
            }
            
            LinearGradientBrush gradientBrush = new LinearGradientBrush();
            gradientBrush.StartPoint = new Point(0.5, 0);   //changes gradient starting
            gradientBrush.EndPoint = new Point(0.5, 1);     //changes gradient end point

            gradientBrush.GradientStops.Clear();

            // With a single entry the rows are added but nothing is drawn, which also keeps the
            // division below from using zero.
            if (RangeList.Count - 1 == 0)
                return;

            // Stops are evenly spaced from top (0) to bottom (1); with 3 entries inc is 0.5 and
            // the stops sit at 0, 0.5 and 1.
            double inc = 1.0 / (RangeList.Count - 1);
            double dY = 0.0;

            for (int i = 0; i < RangeList.Count; i++)
            {
                gradientBrush.GradientStops.Add(new GradientStop(RangeList[i].RangeColor, dY));
                dY += inc;

                Rectangle r = new Rectangle();

                r.Width = Width;
                // Each band takes an equal share of the control height; a height of 200 with 4
                // entries gives 50 per band.
                r.Height = Height / RangeList.Count;

                // handledEventsToo is true, so these handlers still run when another handler has
                // already marked the mouse event handled.
                r.AddHandler(MouseEnterEvent, new RoutedEventHandler(OnRectangleMouseEnter), true);
                r.AddHandler(MouseLeaveEvent, new RoutedEventHandler(OnRectangleMouseLeave), true);
                r.AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(OnRectangleMouseLeftButtonDown), true);

                // Each band gets its own menu whose items carry this rectangle in Tag, so
                // MenuClick can recover the row.
                ContextMenuService.SetContextMenu(r, GetMenu(r));

                SolidColorBrush ccBrush = new SolidColorBrush(RangeList[i].RangeColor);

                r.Fill = ccBrush;

                Grid.SetRow(r, i);

                Panel.SetZIndex(r, 1);

                grid.Children.Add(r);

                // Classification ramps get no numeric labels.
                if (DisplayMode != RampType.kClassification)
                {
                    Label l = new Label();
                    SolidColorBrush foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    SolidColorBrush background = new SolidColorBrush(System.Windows.Media.Colors.Gray);

                    // Top band: the label is pinned to the top edge and shows the band's upper
                    // value, which is MaxRangeValue after rebalancing.
                    if (i == 0)
                    {
                        Label l0 = new Label();

                        l0.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                        double dTemp = Math.Round(RangeList[i].RangeEnd, 2);

                        l0.Content = Label(dTemp);
                        l0.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        l0.Background = background;
                        l0.Foreground = foreground;
                        l0.Padding = LabelPadding;

                        Grid.SetRow(l0, i);

                        Panel.SetZIndex(l0, 3);

                        l0.IsHitTestVisible = false;

                        grid.Children.Add(l0);
                    }
                    else if (i == RangeList.Count - 1)
                    {
                        Label l0 = new Label();

                        l0.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                        double dTemp = Math.Round(RangeList[i].RangeStart, 2);

                        l0.Content = Label(dTemp);
                        l0.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        l0.Background = background;
                        l0.Foreground = foreground;
                        l0.Padding = LabelPadding;

                        Grid.SetRow(l0, i);

                        Panel.SetZIndex(l0, 3);

                        l0.IsHitTestVisible = false;

                        grid.Children.Add(l0);
                    }
                    else if (i > 0)
                    {
                        l.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                        double dTemp = Math.Round((RangeList[i].RangeStart + RangeList[i].RangeEnd) / 2, 2);

                        l.Content = Label(dTemp);
                        l.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        l.Background = background;
                        l.Foreground = foreground;
                        l.Padding = LabelPadding;

                        Grid.SetRow(l, i);
                        Grid.SetRowSpan(l, 1);

                        Panel.SetZIndex(l, 3);

                        l.IsHitTestVisible = false;
                                                                        
                            grid.Children.Add(l);
                        
                    }
                }                               
            }
            

            // The gradient layer covers every row above the solid bands. Hovering raises a band to
            // z-index 3 so its solid color shows through.
            rect_ramp.Fill = gradientBrush;
            Grid.SetRowSpan(rect_ramp, RangeList.Count); 
            Panel.SetZIndex(rect_ramp, 2);
            rect_ramp.IsHitTestVisible = false;
            grid.Children.Add(rect_ramp);                
            rect_ramp.UpdateLayout();
        }

        /// <summary>
        /// With ShowPercent set, the value is rounded to a whole number and given a percent sign,
        /// so 37.4 becomes "37%". Otherwise formatting is left to UnitUtils.DoubleToString.
        /// </summary>
        private string Label(double v)
        {
            if ( (bool)GetValue(ShowPercentProperty) )
            {                
                return v.ToString("#0")+"%"; 
            }
            else
            {
                return UnitUtils.DoubleToString(v);
            }
        }

        /// <summary>
        /// Band mode draws one solid rectangle per entry with the same event wiring as gradient
        /// mode, but its labels mark the edges between bands rather than band centres.
        /// </summary>
        protected void SetRampSegmented()
        {
            for (int i = 0; i < RangeList.Count; i++)
            {
                RowDefinition rowDefinition = new RowDefinition();

                grid.RowDefinitions.Add(rowDefinition);

                ColorRange range = RangeList[i];
                FindNewRangeValues(ref range, i);
            }

            for (int i = 0; i < RangeList.Count; i++)
            {
                Color c = RangeList[i].RangeColor;

                Rectangle r = new Rectangle();

                r.Width = Width;
                r.Height = Height / RangeList.Count;

                r.AddHandler(MouseEnterEvent, new RoutedEventHandler(OnRectangleMouseEnter), true);
                r.AddHandler(MouseLeaveEvent, new RoutedEventHandler(OnRectangleMouseLeave), true);
                r.AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(OnRectangleMouseLeftButtonDown), true);

                ContextMenuService.SetContextMenu(r, GetMenu(r));

                SolidColorBrush ccBrush = new SolidColorBrush(c);

                r.Fill = ccBrush;

                Grid.SetRow(r, i);

                Panel.SetZIndex(r, 1);

                grid.Children.Add(r);

                if (DisplayMode != RampType.kClassification)
                {
                    Label l = new Label();
                    SolidColorBrush foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    SolidColorBrush background = new SolidColorBrush(System.Windows.Media.Colors.Gray);

                    // Top label shows the upper value of the first band.
                    if (i == 0)
                    {
                        Label l0 = new Label();

                        l0.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                        double dTemp = Math.Round(RangeList[i].RangeEnd,2);
                        
                        l0.Content = Label(dTemp); 
                        l0.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        l0.Background = background;
                        l0.Foreground = foreground;
                        l0.Padding = LabelPadding;

                        Grid.SetRow(l0, i);

                        Panel.SetZIndex(l0, 3);

                        l0.IsHitTestVisible = false;

                        grid.Children.Add(l0);
                    }
                    else if (i == RangeList.Count - 1)
                    {
                        Label l0 = new Label();

                        l0.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                        double dTemp = Math.Round(RangeList[i].RangeStart, 2);

                        l0.Content = Label(dTemp);
                        l0.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        l0.Background = background;
                        l0.Foreground = foreground;
                        l0.Padding = LabelPadding;

                        Grid.SetRow(l0, i);

                        Panel.SetZIndex(l0, 3);

                        l0.IsHitTestVisible = false;

                        grid.Children.Add(l0);
                    }

                    // For every band after the first, a label spanning this row and the one above,
                    // centred vertically, lands on their shared edge and shows this band's upper
                    // value. With 0..100 over 4 entries the labels read 100, 75, 50, 25 and 0 from
                    // top to bottom.
                    if (i > 0)
                    {
                        l.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                        double dTemp = Math.Round(RangeList[i].RangeEnd, 2);

                        l.Content = Label(dTemp);
                        l.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        l.Background = background;
                        l.Foreground = foreground;
                        l.Padding = LabelPadding;

                        Grid.SetRow(l, i - 1);
                        Grid.SetRowSpan(l, 2);

                        Panel.SetZIndex(l, 3);

                        l.IsHitTestVisible = false;

                        grid.Children.Add(l);
                    }
                }                                                
            }
        }

        /// <summary>
        /// Empties the grid of rectangles, labels and row definitions before each redraw.
        /// </summary>
        protected void RemoveRamp()
        {
            grid.Children.Clear();
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
        }

        /// <summary>
        /// Resamples the current colors to NumColors entries spread evenly from the first color to
        /// the last. Both ends are kept, and in-between positions blend their neighbours linearly.
        /// For 3 colors resampled to 5, each step advances 2/4 = 0.5 through the old indices: 0.5
        /// blends colors 0 and 1 half way, 1.0 reuses color 1, and 1.5 blends colors 1 and 2.
        /// </summary>
        public void RedistributeColors()
        {
            if (RangeList == null || RangeList.Count == 0)
                return;


            // Making this list to easy bucket up the new Ranges so we can do some testing.
            int numCurrent = RangeList.Count;
            List<ColorRange> NewRanges = new List<ColorRange>();

            // Find the first color set
            ColorRange range_first = RangeList[0];
            FindNewRangeValues(ref range_first, 0);

            // Add the first color
            NewRanges.Add(range_first);


            double dAdvance = 0.0;
            // Number of intervals in the new ramp; the loop fills the NumColors - 2 interior
            // entries. When NumColors is two or less no interior entries are made and only the
            // first and last colors remain.
            int plusone = NumColors - 1;
            int lastColorIndex = numCurrent - 1;
            int nIndex = 0;
            if(plusone != 0)
            {
                for (int i = 0; i < plusone - 1; i++)
                {
                    dAdvance += ((double)lastColorIndex / (double)plusone);
                    nIndex = (int)dAdvance;

                    // An exact whole position reuses an existing color; otherwise the integer part
                    // picks the lower neighbour and the fraction is the blend amount. Inside the
                    // loop the position stays below lastColorIndex, so lowerindex + 1 is a valid
                    // index.
                    if (dAdvance == nIndex)
                    {
                        ColorRange range_temp = RangeList[nIndex];
                        // Range values computed here use the current list length; they are
                        // computed again once ReplaceColorList assigns Colors.
                        FindNewRangeValues(ref range_temp, NewRanges.Count);

                        NewRanges.Add(range_temp);
                    }
                    else
                    {
                        ColorRange range_temp = new ColorRange();

                        int lowerindex = nIndex;

                        double dPercent = dAdvance - nIndex;

                        range_temp.RangeColor = FindColorBetween(RangeList[lowerindex].RangeColor, RangeList[lowerindex + 1].RangeColor, dPercent);

                        FindNewRangeValues(ref range_temp, NewRanges.Count);

                        NewRanges.Add(range_temp);
                    }
                }
            } 

            ColorRange last_range = RangeList[RangeList.Count - 1];
            FindNewRangeValues(ref last_range, NewRanges.Count);
            NewRanges.Add(last_range);
            // ReplaceColorList triggers OnColorsChanged, which rebuilds RangeList from the new
            // colors and redraws.
            ReplaceColorList(NewRanges);
            UpdateRamp();
        }

        /// <summary>
        /// Splits MinRangeValue..MaxRangeValue into RangeList.Count equal bands, with index 0
        /// getting the highest band. For 0..100 and 4 entries inc is 25, so index 0 gets 75..100
        /// and index 3 gets 0..25.
        /// </summary>
        protected void FindNewRangeValues(ref ColorRange range, int nAtIndex)
        {
            double inc = 0.0;
            double NewMin = 0.0;
            double NewMax = 0.0;

            int iRangeIndex = RangeList.Count - nAtIndex - 1;

            inc = (MaxRangeValue - MinRangeValue) /RangeList.Count;            
            NewMin = MinRangeValue + (inc * iRangeIndex);
            NewMax = NewMin + inc;
            // The top band ends exactly at MaxRangeValue, so floating-point error in NewMin + inc
            // cannot leave it short.
            if (nAtIndex == 0)
                NewMax = MaxRangeValue;

            range.RangeStart = NewMin;
            range.RangeEnd = NewMax;
        }

        /// <summary>
        /// Writes freshly computed start and end values back into every entry, keeping each color;
        /// it runs whenever the colors or the range limits change, before redrawing.
        /// </summary>
        public void RebalanceRanges()
        {
            for (int i = 0; i < RangeList.Count; i++)
            {
                ColorRange range = RangeList[i];
                FindNewRangeValues(ref range, i);
                RangeList[i] = range;
            }
        }

        /// <summary>
        /// Blends each channel linearly from color1 (pct 0) toward color2 (pct 1). The change is
        /// truncated to whole units, so results lean toward color1: red 200 and 100 at pct 0.25
        /// gives 200 - 25 = 175. Alpha is not carried over, since FromRgb makes the result fully
        /// opaque.
        /// </summary>
        protected Color FindColorBetween(Color color1, Color color2, double pct = 0.5)
        {
            int r1 = color1.R;
            int g1 = color1.G;
            int b1 = color1.B;

            int r2 = color2.R;
            int g2 = color2.G;
            int b2 = color2.B;

            int r1_temp = 0;
            if (r1 > r2)
            {
                r1_temp = r1 - (int)((r1 - r2) * pct);
            }
            else
            {
                r1_temp = (int)((r2 - r1) * pct) + r1;
            }

            int g1_temp = 0;
            if (g1 > g2)
            {
                g1_temp = g1 - (int)((g1 - g2) * pct);
            }
            else
            {
                g1_temp = (int)((g2 - g1) * pct) + g1;
            }

            int b1_temp = 0;
            if (b1 > b2)
            {
                b1_temp = b1 - (int)((b1 - b2) * pct);
            }
            else
            {
                b1_temp = (int)((b2 - b1) * pct) + b1;
            }

            return Color.FromRgb((byte)r1_temp, (byte)g1_temp, (byte)b1_temp);
        }

        /// <summary>
        /// Offers the entry's current color to ColorSelector.SelectColor and returns untouched if
        /// no color comes back. delta picks the edit: 0 replaces the color, positive inserts the
        /// chosen color at nIndex and pushes the old entry down, negative removes the entry. The
        /// edit is made on a copy and published through Colors, whose callback rebuilds RangeList,
        /// rebalances and redraws.
        /// </summary>
        public void SelectColor(int nIndex, int delta = 0)
        {
            // nIndex is not checked; an index outside the list makes the List indexer throw
            // ArgumentOutOfRangeException.
            Color? Selection = RangeList[nIndex].RangeColor;
            Selection = ColorSelector.SelectColor(Selection);
            if (Selection.HasValue == false)
                return;

            ColorRange C_Range = RangeList[nIndex];
            C_Range.RangeColor = Selection.Value;
            List<ColorRange> copy_of_collection = new List<ColorRange>(RangeList);

            // Inserting needs the count below the last Ramp.intervals value, and removing needs it
            // above the first. When a limit blocks the edit, the same colors are still reassigned.
            if (delta > 0 && RangeList.Count < Ramp.intervals[Ramp.intervals.Length - 1])
            {
                copy_of_collection.Insert(nIndex, C_Range);
                copy_of_collection[nIndex] = C_Range;
            }
            else if(delta == 0)
            {
                copy_of_collection[nIndex] = C_Range;
            }
            else if(delta < 0 && RangeList.Count > Ramp.intervals[0])
            {
                copy_of_collection.RemoveAt(nIndex);
            }
            Colors = copy_of_collection.Select(oo => oo.RangeColor).ToArray();
        }

        public Color GetColorAt(int nIndex)
        {
            // A missing list or out-of-range index returns default Color, all channels zero,
            // instead of throwing.
            if (RangeList == null || nIndex >= RangeList.Count || nIndex < 0)
                return new Color();
            return RangeList[nIndex].RangeColor;
        }
               
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Hover outlines the band in black and lifts it to z-index 3, above the gradient layer, so
        /// in gradient mode the band's solid color becomes visible.
        /// </summary>
        protected void OnRectangleMouseEnter(object sender, RoutedEventArgs e)
        {
            if (DisplayMode != RampType.kClassification)
            {
                Rectangle Rec = (Rectangle)sender;
                Rec.StrokeThickness = 3;
                SolidColorBrush blackBrush = new SolidColorBrush();
                blackBrush.Color = System.Windows.Media.Colors.Black;
                Rec.Stroke = blackBrush;
                Panel.SetZIndex(Rec, 3);
            }
        }

        /// <summary>
        /// Removes the outline. The band drops back to z-index 1 under the gradient only when the
        /// user chose gradient mode.
        /// </summary>
        protected void OnRectangleMouseLeave(object sender, RoutedEventArgs e)
        {
            if (DisplayMode != RampType.kClassification)
            {
                Rectangle Rec = (Rectangle)sender;
                Rec.StrokeThickness = 0;
                SolidColorBrush transparentBrush = new SolidColorBrush();
                transparentBrush.Color = System.Windows.Media.Colors.Transparent;
                Rec.Stroke = transparentBrush;
                if (UserIsGradient)
                {
                    Panel.SetZIndex(Rec, 1);
                }
            }
        }

        protected void OnRectangleMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {         
            if (DisplayMode != RampType.kClassification)
            {
                Rectangle Rec = (Rectangle)sender;
                // The band's grid row is its RangeList index, so a left click opens the color
                // choice for that entry.
                int height_per_rectangle = (int)Grid.GetRow(Rec);

                SelectColor(height_per_rectangle);
            }
        }

        /// <summary>
        /// This setter ignores values of 1 or less. A change of the stored value calls
        /// OnNumColorsChanged, which resamples the colors when the new count differs from
        /// RangeList.Count.
        /// </summary>
        public int NumColors
        {
            get
            {
                return (int)GetValue(NumColorsProperty);
            }
            set
            {
                if (value > 1)
                {
                    SetValue(NumColorsProperty, value);
                }
                return;
            }
        }

        /// <summary>
        /// Only chooses the drawing mode. Its change handler does nothing, so the ramp redraws in
        /// the new mode only when UpdateRamp next runs.
        /// </summary>
        public bool IsGradient
        {
            get
            {
                return (bool)GetValue(IsGradientProperty);
            }
            set
            {
                SetValue(IsGradientProperty, value);
            }
        }

        /// <summary>
        /// The user's mode choice: setting it copies the value into IsGradient and redraws.
        /// OnColorsChanged can switch IsGradient off while this keeps its value, and the
        /// hover-leave handler reads this property rather than IsGradient.
        /// </summary>
        public bool UserIsGradient
        {
            get
            {
                return (bool)GetValue(UserIsGradientProperty);
            }
            set
            {
                SetValue(UserIsGradientProperty, value);
                SetValue(IsGradientProperty, value);
                UpdateRamp();
            }
        }

        /// <summary>
        /// No change handler redraws the ramp, so a new mode shows at the next UpdateRamp; the
        /// mouse handlers read it on every event.
        /// </summary>
        public RampType DisplayMode
        {
            get
            {
                return (RampType)GetValue(DisplayModeProperty);
            }
            set
            {
                SetValue(DisplayModeProperty, value);
            }
        }

        /// <summary>
        /// Color of the top entry, written by UpdateRamp and reset to default Color when fewer than
        /// two colors are assigned.
        /// </summary>
        public Color MaxColor
        {
            get
            {
                return (Color)GetValue(MaxColorProperty);
            }
            set
            {
                SetValue(MaxColorProperty, value);
            }
        }

        /// <summary>
        /// Color of the bottom entry, with the same updates as MaxColor.
        /// </summary>
        public Color MinColor
        {
            get
            {
                return (Color)GetValue(MinColorProperty);
            }
            set
            {
                SetValue(MinColorProperty, value);
            }
        }

        /// <summary>
        /// Upper end of the value range split across the entries; it defaults to 100, and a change
        /// rebalances every range and redraws.
        /// </summary>
        public double MaxRangeValue
        {
            get
            {
                return (double)GetValue(MaxRangeValueProperty);
            }
            set
            {
                SetValue(MaxRangeValueProperty, value);
            }
        }

        /// <summary>
        /// Lower end of the value range; it defaults to 0 and is handled like MaxRangeValue.
        /// </summary>
        public double MinRangeValue
        {
            get
            {
                return (double)GetValue(MinRangeValueProperty);
            }
            set
            {
                SetValue(MinRangeValueProperty, value);
            }
        }
        /// <summary>
        /// Main input of the control: assigning a new array rebuilds RangeList from it. The
        /// callback runs only when the stored value changes; the edits in this class each assign a
        /// freshly built array from ToArray, so each one triggers it.
        /// </summary>
        public Color[] Colors
        {
            get
            {
                return (Color[])GetValue(ColorsProperty);
            }
            set
            {
                SetValue(ColorsProperty, value);
            }
        }

        /// <summary>
        /// Chooses percent or unit formatting for the labels; it defaults to true, and a change
        /// rebalances and redraws.
        /// </summary>
        public bool ShowPercent
        {
            get
            {
                return (bool)GetValue(ShowPercentProperty);
            }
            set
            {
                SetValue(ShowPercentProperty, value);
            }
        }
        /// <summary>
        /// Registered without a default, so NumColors reads 0 until something sets it.
        /// </summary>
        public static DependencyProperty NumColorsProperty = DependencyProperty.Register(
            "NumColors", typeof(int), typeof(ColorRamp), new FrameworkPropertyMetadata(OnNumColorsChanged));

        public static DependencyProperty IsGradientProperty = DependencyProperty.Register(
            "IsGradient", typeof(bool), typeof(ColorRamp), new FrameworkPropertyMetadata(OnIsGradientChanged));

        public static DependencyProperty UserIsGradientProperty = DependencyProperty.Register(
            "UserIsGradient", typeof(bool), typeof(ColorRamp), new FrameworkPropertyMetadata(OnUserIsGradientChanged));

        public static DependencyProperty DisplayModeProperty = DependencyProperty.Register(
            "DisplayMode", typeof(RampType), typeof(ColorRamp), new FrameworkPropertyMetadata(OnDisplayModeChanged));

        public static DependencyProperty MaxColorProperty = DependencyProperty.Register(
            "MaxColor", typeof(Color), typeof(ColorRamp), new FrameworkPropertyMetadata(OnMaxColorChanged));

        public static DependencyProperty MinColorProperty = DependencyProperty.Register(
            "MinColor", typeof(Color), typeof(ColorRamp), new FrameworkPropertyMetadata(OnMinColorChanged));

        public static DependencyProperty MaxRangeValueProperty = DependencyProperty.Register(
            "MaxRangeValue", typeof(double), typeof(ColorRamp), new FrameworkPropertyMetadata(100.0, OnMaxRangeValueChanged));

        public static DependencyProperty MinRangeValueProperty = DependencyProperty.Register(
            "MinRangeValue", typeof(double), typeof(ColorRamp), new FrameworkPropertyMetadata(0.0, OnMinRangeValueChanged));

        public static DependencyProperty ColorsProperty = DependencyProperty.Register(
            "Colors", typeof(Color[]), typeof(ColorRamp), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnColorsChanged));

        /// <summary>
        /// Reuses OnMaxRangeValueChanged, so toggling percent display rebalances and redraws the
        /// labels.
        /// </summary>
        public static DependencyProperty ShowPercentProperty = DependencyProperty.Register(
            "ShowPercent", typeof(bool), typeof(ColorRamp), new FrameworkPropertyMetadata(true, OnMaxRangeValueChanged));

        private static void OnNumColorsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
                return;

            ColorRamp ramp = (ColorRamp)sender;
            // Resamples only when the new count differs from the list length, so assigning a count
            // that already matches does nothing.
            if ((int)e.NewValue != ramp.RangeList.Count)
            {
                ramp.RedistributeColors();
            }
        }

        private static void OnIsGradientChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnColorListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Also runs when the value arrives through a binding or SetValue, which bypass the CLR
        /// setter, so the drawing mode and ramp stay in step either way.
        /// </summary>
        private static void OnUserIsGradientChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
                return;

            ColorRamp ramp = (ColorRamp)sender;
            ramp.IsGradient = ramp.UserIsGradient;
            ramp.UpdateRamp();
        }

        
        private static void OnDisplayModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnMaxColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnMinColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnMaxRangeValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
                return;

            {
                // Range limits changed: recompute every entry's start and end, then redraw so the
                // labels show the new values.
                ColorRamp ramp = (ColorRamp)sender;
                ramp.RebalanceRanges();
                ramp.UpdateRamp();
            }
        }

        private static void OnMinRangeValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
                return;

            {
                ColorRamp ramp = (ColorRamp)sender;
                ramp.RebalanceRanges();
                ramp.UpdateRamp();
            }
        }

        private static void OnColorsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
                return;
            ColorRamp ramp = (ColorRamp)sender;
            var colors = e.NewValue as Color[];
            // A null array or one with fewer than two colors empties the ramp: the list and grid
            // are cleared, MinColor and MaxColor reset to default Color, and gradient mode is
            // switched off.
            if (colors == null || colors.Length < 2)
            {
                ramp.RangeList.Clear();
                ramp.RemoveRamp();
                ramp.MinColor = ramp.MaxColor = new Color();
                ramp.IsGradient = false;
                return;
            }
            ramp.RangeList.Clear();
            // Each color becomes a new entry in the order given; the ranges are then spread across
            // MinRangeValue..MaxRangeValue before the redraw.
            foreach (var c in colors)
            {
                ramp.RangeList.Add(new ColorRange { RangeColor = c });
            }

            ramp.RebalanceRanges();
            ramp.UpdateRamp();
        }

        /// <summary>
        /// Builds a fresh menu for each band and tags every item with that band's rectangle. Insert
        /// is enabled only below the last Ramp.intervals value and delete only above the first,
        /// judged from the count when the ramp was drawn; each redraw rebuilds the menus.
        /// </summary>
        private ContextMenu GetMenu(object o)
        {
            ContextMenu menu  = new ContextMenu();

            foreach( string mi in menu_items)
            {
                MenuItem m = new MenuItem { Header = mi, Tag = o };
                
                if (menu_items.IndexOf(mi)== 1)
                
                    m.IsEnabled = RangeList.Count < Ramp.intervals[Ramp.intervals.Length - 1];            
                else if(menu_items.IndexOf(mi) == 2)
                    m.IsEnabled = RangeList.Count > Ramp.intervals[0];
                m.Click += MenuClick;
                menu.Items.Add(m);
            }

            return menu;
        }

        /// <summary>
        /// Recovers the band's row from the item's Tag, then maps the header text back to its
        /// position in menu_items to choose the action.
        /// </summary>
        public void MenuClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            string text = mi.Header as string;

            Rectangle rectangle = (Rectangle)mi.Tag;

            int height_per_rectangle = (int)Grid.GetRow(rectangle);

            switch (menu_items.IndexOf(text))
            {
                case 0:
                    SelectColor(height_per_rectangle);
                    break;
                case 1:
                    SelectColor(height_per_rectangle, 1);
                    break;
                // Delete goes through a copy and Colors, like SelectColor; at the lower limit the
                // copy is unchanged and the same colors are reassigned.
                case 2:
                    {
                        List<ColorRange> copy_of_collection = new List<ColorRange>(RangeList);
                        if (RangeList.Count > Ramp.intervals[0])
                        {
                            copy_of_collection.RemoveAt(height_per_rectangle);
                        }                        
                        Colors = copy_of_collection.Select(oo => oo.RangeColor).ToArray();
                    }
                    break;
                // Reverses the colors top to bottom; ranges are then reassigned by position, so
                // the highest values stay at the top.
                case 3:
                    Colors = RangeList.Select(oo => oo.RangeColor).Reverse().ToArray();
                    break;
                // Re-ramp: dropping NumColors to 2 resamples down to the first and last colors,
                // then restoring the old count resamples back out, leaving evenly blended colors
                // between the original ends. When NumColors already holds 2, the first assignment
                // is no change, no callback runs, and the second only resamples if the count
                // differs from the list length.
                case 4:
                    {
                        int nNumColors = RangeList.Count;
                        NumColors = 2;
                        NumColors = nNumColors;
                    }

                    break;
            }


        }

        /// <summary>
        /// Opens the color choice for the bottom entry; an empty list gives index -1, which the
        /// List indexer rejects.
        /// </summary>
        public void ChangeColorLast()
        {
            SelectColor(RangeList.Count - 1);
        }
    }
}
