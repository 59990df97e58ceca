/*
 * Edits a transfer function made of control points, each keyed by a position from 0 to 1 and
 * holding a colour whose alpha is drawn as the point's height. The one form is created by
 * getInstance, and closing it only hides it. picHist shows a log-scaled histogram of the current
 * texture as its background image, with the point curve painted over it. Mouse down selects a
 * point, dragging moves it, double-click adds or recolours one, and the context menu deletes it.
 * Every edit ends in OnTransferChanged, which repaints both boxes and raises TransferChanged so
 * listeners can sample the points with generateRGBATransferFunction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;



namespace Taltalia
{
    public partial class TransferModifier : Form
    {
        /// <summary>
        /// Backing delegate for TransferChanged, swapped by the CompareExchange loops in the event
        /// accessors and read by OnTransferChanged.
        /// </summary>
        private TransferChangedEventHandler transferChanged;
        /// <summary>
        /// Created on the first getInstance call; because FormClosing hides rather than closes,
        /// that same form and its points are reused afterwards.
        /// </summary>
        private static TransferModifier singleton = null;
        /// <summary>
        /// Source of the histogram values; while it is null, drawHistogram produces an empty
        /// bitmap.
        /// </summary>
        private Dat3dTexture currenttexture = null;
        /// <summary>
        /// Holds every control point and the selection; import replaces the whole object.
        /// </summary>
        private TransferPicker transp = new TransferPicker();

        /// <summary>
        /// Both generateRGBATransferFunction and drawTransferFunctionOnGraphics throw for any mode
        /// other than Linear.
        /// </summary>
        public enum InterpolateMode { Linear }
        public delegate void TransferChangedEventHandler(TransferModifier sender, EventArgs e);

        /// <summary>
        /// getTransferData returns the live list, so callers add, remove and change points on it
        /// directly.
        /// </summary>
        private class TransferPicker
        {
            /// <summary>
            /// Sorted by key, so painting and sampling can walk the points from left to right and
            /// pair neighbours into segments.
            /// </summary>
            private SortedList<double, Color> tfdata = new SortedList<double, Color>();
            /// <summary>
            /// Key of the selected point, or null. It must equal a stored key exactly, because
            /// isSelected compares with ==.
            /// </summary>
            private double? currentselection = null;

            /// <summary>
            /// Starts with transparent black at 0 and opaque black at 1; delete_Click and the drag
            /// code treat keys 0.0 and 1.0 as fixed end points.
            /// </summary>
            public TransferPicker()
            {
                tfdata.Add(0.0, Color.FromArgb(0, 0, 0, 0));
                tfdata.Add(1.0, Color.FromArgb(255, 0, 0, 0));
            }

            public SortedList<double, Color> getTransferData()
            {
                return tfdata;
            }

            public void setSelection(double? pt)
            {
                currentselection = pt;
            }

            /// <summary>
            /// Exact double equality is enough here, because selections are only ever set to keys
            /// taken from or inserted into the list.
            /// </summary>
            public bool isSelected(double pt)
            {
                if (currentselection == null)
                    return false;

                return pt == currentselection.Value;
            }

            public double? getSelection()
            {
                return currentselection;
            }

        }

        /// <summary>
        /// Lock-free add: CompareExchange returns the value it found, which equals assumed only
        /// when the swap happened; otherwise another thread changed the field, and the loop retries
        /// with that newer value.
        /// </summary>
        public event TransferChangedEventHandler TransferChanged
        {
            add
            {
                TransferChangedEventHandler handler = this.transferChanged; //Thread Interlocked
                TransferChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    TransferChangedEventHandler handler2 = (TransferChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.transferChanged, handler2, assumed);

                } while (handler != assumed);

            }
            // Same retry loop as add, using Delegate.Remove.
            remove
            {
                TransferChangedEventHandler handler = this.transferChanged; //Thread Interlocked
                TransferChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    TransferChangedEventHandler handler2 = (TransferChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.transferChanged, handler2, assumed);

                } while (handler != assumed);

            }
        }

        /// <summary>
        /// Common end of every edit path: both boxes repaint from the current points before
        /// listeners are told.
        /// </summary>
        public void OnTransferChanged()
        {
            picHist.Invalidate();
            picPreview.Invalidate();
            if (transferChanged != null)
                transferChanged(this, new EventArgs());
        }

        /// <summary>
        /// Private so that instances come only from getInstance. InitializeComponent must run
        /// first, because the handlers below attach to controls it creates.
        /// </summary>
        private TransferModifier()
            :base()
        {
            InitializeComponent();
            InitializeComponentExt();
            this.FormClosing += new FormClosingEventHandler(TransferModifier_FormClosing);
            this.picHist.SizeChanged += new EventHandler(this.picHist_SizeChanged);
            this.picHist.Paint += new PaintEventHandler(this.picHist_Paint);
            this.picPreview.SizeChanged += new EventHandler(this.picPreview_SizeChanged);
            this.picPreview.Paint += new PaintEventHandler(this.picPreview_Paint);
            picHist.MouseDown += new MouseEventHandler(picHist_MouseDown);
            picHist.MouseDoubleClick += new MouseEventHandler(picHist_MouseDoubleClick);
            picHist.MouseMove += new MouseEventHandler(this.picHist_MouseMove);
        }


        /// <summary>
        /// Builds picHist's right-click menu in code, with its single delete item.
        /// </summary>
        void InitializeComponentExt()
        {
            MenuItem delete = new MenuItem("Delete selected point");
            delete.Click += delete_Click;

            this.picHist.ContextMenu = new ContextMenu(new MenuItem[] { delete });
        }

        /// <summary>
        /// Removes the selected point, but refuses keys 0.0 and 1.0 so the default end points stay
        /// in place.
        /// </summary>
        void delete_Click(object sender, EventArgs e)
        {
            if (transp.getSelection() == null)
                MessageBox.Show("No point selected", "No selection", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            else
            {
                double curr = transp.getSelection().Value;
                if (curr == 0.0 || curr == 1.0)
                    MessageBox.Show("You can not delete the most outer points", "Invalid selection", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else
                {
                    // The selection is cleared afterwards, since it would otherwise name a key
                    // that no longer exists.
                    transp.getTransferData().Remove(curr);
                    transp.setSelection(null);
                    OnTransferChanged();
                }
            }
        }

        /// <summary>
        /// One twentieth of the shorter side; for example 296x108 gives 5, which picHist_Paint then
        /// raises to its minimum of 6.
        /// </summary>
        private static int getDrawDotSize(PictureBox dimensions)
        {
            return (int)(Math.Min(dimensions.Width, dimensions.Height) / 20.0);
        }

        /// <summary>
        /// Maps a pixel column to 0..1, with the last pixel at 1. With width 296, x=295 gives 1.0,
        /// and x=-10 during a drag outside the box clamps to 0.
        /// </summary>
        private static double getRelativeX(PictureBox dimensions, int absoluteX)
        {
            return Math.Min(Math.Max( (double)absoluteX / (dimensions.Width - 1), 0.0), 1.0);
        }

        /// <summary>
        /// Inverted so the top is 1 (opaque) and the bottom is 0; with height 108, y=0 gives 1.0
        /// and y=107 gives 0.0.
        /// </summary>
        private static double getRelativeY(PictureBox dimensions, int absoluteY)
        {
            return Math.Min(Math.Max(1.0 - (double)absoluteY / (dimensions.Height - 1), 0.0), 1.0);
        }

        /// <summary>
        /// Measures distance in relative units, with x as the key and y as alpha/255, so the 0.1
        /// radius covers more pixels in a larger box. Example: a point at key 0.5 with alpha 128
        /// (0.502), clicked at (0.55, 0.45), lies sqrt(0.0025 + 0.0027) ≈ 0.072 away and snaps.
        /// </summary>
        private static double? getSnappedPoint(TransferPicker points, double relx, double rely)
        {
            double? nearest = null;
            double nearestdist = double.MaxValue;

            foreach (KeyValuePair<double, Color> item in points.getTransferData())
            {
                double xdist = item.Key - relx;
                double ydist = item.Value.A / 255.0 - rely;
                double dist = Math.Sqrt(xdist * xdist + ydist * ydist);

                if (dist < nearestdist)
                {
                    nearestdist = dist;
                    nearest = item.Key;
                }
            }

            // nearest stays null only when the list is empty.
            if (nearest == null)
                return null;
            if (nearestdist < 0.1)
                return nearest.Value;

            return null;
        }

        private void picPreview_SizeChanged(object sender, EventArgs e)
        {
            picPreview.Invalidate();
        }

        /// <summary>
        /// Fills the strip with the function's colours across its whole width.
        /// </summary>
        private void picPreview_Paint(object sender, PaintEventArgs e)
        {
            drawTransferFunctionOnGraphics(e.Graphics, picPreview.Width, picPreview.Height, InterpolateMode.Linear);
        }

        /// <summary>
        /// Drags the point chosen on MouseDown. The mouse x becomes the new key and y the new
        /// alpha, while the point's RGB is kept.
        /// </summary>
        private void picHist_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            if (transp.getSelection() == null)
                return;

            double oldkey = transp.getSelection().Value;
            SortedList<double, Color> data = transp.getTransferData();
            double newkey = getRelativeX(picHist, e.X);
            double A = getRelativeY(picHist, e.Y);
            // End points are pinned horizontally, so only their opacity can change.
            if (oldkey == 0.0 || oldkey == 1.0)
                newkey = oldkey;
            Color oldcol = data[oldkey];
            // FromArgb(alpha, colour) keeps the old RGB; A is clamped to 1, so alpha tops out at
            // 255.
            Color newcol = Color.FromArgb((int)(A * 255), oldcol);

            // If the target key exists and is the selected point itself (no horizontal move), only
            // its alpha changes. If another point owns that key, the move is dropped, because
            // SortedList.Add would throw on the duplicate.
            if (data.ContainsKey(newkey))
            {
                if (transp.isSelected(newkey))
                {
                    data[newkey] = newcol;
                }
                else
                    return;
            }
            else
            {
                // The key changes, so the point is re-inserted rather than updated. A point
                // dragged past a neighbour takes its new place in sorted order, and the selection
                // follows the new key so the next move finds it.
                data.Remove(oldkey);
                data.Add(newkey, newcol);
                transp.setSelection(newkey);
            }

            OnTransferChanged();
        }

        /// <summary>
        /// Near a point, double-click recolours it and keeps its alpha. Elsewhere it adds a point
        /// at the click's x, with alpha from the click's y and the chosen colour. The selection is
        /// set first, so double-clicking empty space clears it.
        /// </summary>
        private void picHist_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            double relx = getRelativeX(picHist, e.X);
            double rely = getRelativeY(picHist, e.Y);
            double? snap = getSnappedPoint(transp, relx, rely);
            transp.setSelection(snap);
            // No point snapped, yet one sits at exactly this key; adding would throw, so nothing
            // happens.
            if (snap == null && transp.getTransferData().ContainsKey(relx))
                return;

            ColorDialog diag = new ColorDialog();

            if (diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The click's height becomes the alpha; for example rely 0.5 gives (int)127.5 =
                // 127.
                Color newcol = Color.FromArgb((int)(rely * 255), diag.Color);
                if (snap == null)
                {
                    transp.getTransferData().Add(relx, newcol);
                    transp.setSelection(relx);
                }
                else
                {
                    // Recolouring keeps the old alpha, so the point's height is unchanged.
                    Color oldcol = transp.getTransferData()[snap.Value];
                    transp.getTransferData()[snap.Value] = Color.FromArgb(oldcol.A, newcol);
                }
            }

            // Runs even when the dialog is cancelled, so the changed selection is repainted.
            OnTransferChanged();
        }

        /// <summary>
        /// Any button selects the nearest point or clears the selection, so a right-click followed
        /// by the context-menu delete acts on the point under the pointer.
        /// </summary>
        private void picHist_MouseDown(object sender, MouseEventArgs e)
        {
            double relx = getRelativeX(picHist, e.X);
            double rely = getRelativeY(picHist, e.Y);
            double? snap = getSnappedPoint(transp, relx, rely);
            transp.setSelection(snap);
            picHist.Invalidate();
        }

        /// <summary>
        /// Cancelling the close and hiding keeps the singleton form alive for the next getInstance
        /// call.
        /// </summary>
        private void TransferModifier_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// The histogram bitmap is sized to the box, so it is rebuilt on every resize.
        /// </summary>
        private void picHist_SizeChanged(object sender, EventArgs e)
        {
            this.drawHistogram();
        }

        /// <summary>
        /// Later calls return the same form, whose points remain between showings.
        /// </summary>
        public static TransferModifier getInstance()
        {
            if (singleton == null)
                singleton = new TransferModifier();

            return singleton;
        }

        private void TransferModifier_Load(Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the histogram for the new data and notifies listeners so they can resample.
        /// </summary>
        public void updateTexture(Dat3dTexture Texture)
        {
            currenttexture = Texture;
            drawHistogram();
            OnTransferChanged();
        }


        /// <summary>
        /// Draws over the histogram image: first a polyline through the points, then a square
        /// marker for each point.
        /// </summary>
        private void picHist_Paint(Object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Pen BlackPen = new Pen(Color.Black, 1);

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            bool first = true;
            Point lastpoint = new Point(0, 0);
            foreach (KeyValuePair<double, Color> item in transp.getTransferData())
            {
                // Inverse of getRelativeX/Y; with width 296, key 0.5 gives x=147, and alpha 255
                // gives y=0 at the top.
                int x = (int)(item.Key * (picHist.Width - 1));
                int y = (int)((1.0 - item.Value.A / 255.0) * (picHist.Height - 1));
                Point currentpoint = new Point(x, y);

                if (!first)
                    g.DrawLine(BlackPen, lastpoint, currentpoint);

                lastpoint = currentpoint;
                first = false;
            }
            BlackPen.Dispose();

            int colorpickersize = getDrawDotSize(picHist);
            // Keeps markers between 6 and 14 pixels whatever the box size.
            colorpickersize = Math.Max(Math.Min(colorpickersize, 14), 6);
            int colorpickeroffset = colorpickersize / 2;

            foreach (KeyValuePair<double, Color> item in transp.getTransferData())
            {
                int x = (int)(item.Key * (picHist.Width - 1));
                int y = (int)((1.0 - item.Value.A / 255.0) * (picHist.Height - 1));
                Color outlinecol = Color.FromArgb(255, item.Value);
                Rectangle area = new Rectangle(x - colorpickeroffset, y - colorpickeroffset, colorpickersize, colorpickersize);

                // Markers near an edge are shifted inward, so the squares of points at key 0 or 1
                // and at full or zero alpha stay fully visible.
                if (area.X < 0)
                    area.X = 0;
                if (area.X + area.Width >= picHist.Width)
                    area.X = picHist.Width - area.Width - 1;
                if (area.Y < 0)
                    area.Y = 0;
                if (area.Y + area.Height >= picHist.Height)
                    area.Y = picHist.Height - area.Height - 1;

                // Filled with the fully opaque colour, so that even transparent points stay
                // visible.
                using (SolidBrush brush = new SolidBrush(outlinecol))
                    g.FillRectangle(brush, area);

                // Only the selected point gets a blue outline; the others use their own colour.
                if (transp.isSelected(item.Key))
                    outlinecol = Color.Blue;

                using (Pen pen = new Pen(outlinecol))
                    g.DrawRectangle(pen, area);
            }
        }

        /// <summary>
        /// Builds one column per pixel, each bar's height being the log of its bin count scaled to
        /// the largest bin.
        /// </summary>
        private void drawHistogram()
        {
            if (this.WindowState == FormWindowState.Minimized)
                return;

            int width = picHist.Width;
            int height = picHist.Height;
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            if (currenttexture != null)
            {
                // Bins texture values by pixel column.
                int[] COUNTER = new int[width];

                for (int i = 0; i < COUNTER.Length; i++)
                    COUNTER[i] = 0;

                float[] data = currenttexture.getTexture();
                foreach (float d in data)
                {
                    // Values must lie in 0..1; with width 296, d=0.5 lands in column (int)147.5 =
                    // 147.
                    COUNTER[(int)(d * (width - 1))]++;
                }


                double[] logged = new double[width];
                double logmax = 0.001; //avoid zero division while normalizing. Why 0.001? a logmax of 0.0001 create regions, where darker parts seem to be transparent. 
                for (int i = 0; i < width; i++)
                {
                    // Log(count+1) keeps empty bins at 0 and compresses dominant bins, so smaller
                    // bins stay visible.
                    logged[i] = Math.Log(COUNTER[i] + 1);
                    if (logged[i] > logmax)
                        logmax = logged[i];
                }


                double[] normalized = new double[width];
                for (int i = 0; i < width; i++)
                    normalized[i] = logged[i] / logmax;


                for (int x = 0; x < width; x++)
                {
                    // A bin at the maximum fills height-1 rows; with height 108, that is 107 rows.
                    int upto = (int)(normalized[x] * (height - 1));
                    for (int y = 0; y < upto; y++)
                    {
                        bitmap.SetPixel(x, y, Color.LightGray );
                    }

                }

                // Bars are drawn from the top row down; a 180-degree turn plus a horizontal flip
                // is a vertical flip, so bars grow from the bottom while columns keep their x.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

            }


            // The old image is disposed only after the box holds the new one, so the box never
            // displays a disposed image.
            Image oldimg = picHist.Image;

            picHist.Image = bitmap;
            if (oldimg != null)
                oldimg.Dispose();
        }

        /// <summary>
        /// Clamps the weight to 0..1, then blends each channel linearly and truncates; left A=0,
        /// right A=255 at weight 0.5 gives 127.
        /// </summary>
        private static Color linBlendCol(Color left, Color right, double weight)
        {
            weight = Math.Max(Math.Min(weight, 1.0), 0.0);
            int a = (int)(left.A * (1.0 - weight) + right.A * weight);
            int r = (int)(left.R * (1.0 - weight) + right.R * weight);
            int g = (int)(left.G * (1.0 - weight) + right.G * weight);
            int b = (int)(left.B * (1.0 - weight) + right.B * weight);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Returns Length slots of four floats in R, G, B, A order, each from 0 to 1, sampled from
        /// neighbouring point pairs.
        /// </summary>
        public float[] generateRGBATransferFunction(int Length, InterpolateMode Mode)
        {
            if (Length < 2)
                throw new ArgumentOutOfRangeException("Length muss mindesten 2 sein");
            if (Mode != InterpolateMode.Linear)
                throw new ArgumentException("Keine Unterstützung anderer Modi als InterpolateMode.Linear");

            // Slots outside every segment stay 0, for example below the first key when that key is
            // above 0.
            float[] retarray = new float[Length * 4];


            KeyValuePair<double, Color>? previtem = null;
            
            foreach (KeyValuePair<double, Color> item in transp.getTransferData())
            {
                if (previtem != null)
                {
                    // With Length 256 and keys 0, 0.5 and 1, the segments cover slots 0..127 and
                    // 127..255; slot 127 is written twice, both times with the middle point's
                    // colour (weight 1, then weight 0).
                    int fromIndex = (int)(previtem.Value.Key * (Length - 1));
                    int toIndex = (int)(item.Key * (Length - 1));

                    for (int k = fromIndex; k <= toIndex; k++ )
                    {
                        // When two keys truncate to the same slot, the divisor would be zero, so
                        // that slot takes the right point's colour, as a slot at a segment's end
                        // does.
                        double weight = toIndex == fromIndex ? 1.0 : (k - fromIndex) / (double)(toIndex - fromIndex);
                        Color blended = linBlendCol(previtem.Value.Value, item.Value, weight);
                        retarray[4 * k]     = blended.R / 255.0f;
                        retarray[4 * k + 1] = blended.G / 255.0f;
                        retarray[4 * k + 2] = blended.B / 255.0f;
                        retarray[4 * k + 3] = blended.A / 255.0f;
                    }
                }

                previtem = item;
            }

            return retarray;
        }


        /// <summary>
        /// A checkerboard is painted first, so the transparency of the blended colours shows
        /// against it.
        /// </summary>
        private void drawTransferFunctionOnGraphics(Graphics g, int width, int height, InterpolateMode Mode)
        {
            if (Mode != InterpolateMode.Linear)
                throw new ArgumentException("Keine Unterstützung anderer Modi als InterpolateMode.Linear");




            SolidBrush brightbrush = new SolidBrush(Color.LightGray);
            SolidBrush darkbrush = new SolidBrush(Color.DarkGray);
            // The cell side is half the height, giving two rows; height 18 gives 9x9 cells, and
            // (x+y) % 18 alternates the shades.
            int cw = height / 2;
            for (int y = 0; y < height; y += cw)
                for (int x = 0; x < width; x += cw)
                    if ((x + y) % (2 * cw) == 0)
                        g.FillRectangle(brightbrush, x, y, cw, cw);
                    else
                        g.FillRectangle(darkbrush, x, y, cw, cw);
            brightbrush.Dispose();
            darkbrush.Dispose();


            KeyValuePair<double, Color>? previtem = null;

            foreach (KeyValuePair<double, Color> item in transp.getTransferData())
            {
                if (previtem != null)
                {
                    int fromIndex = (int)(previtem.Value.Key * (width - 1));
                    int toIndex = (int)(item.Key * (width - 1));

                    // k < toIndex gives each column to exactly one segment; when both indices are
                    // equal, nothing is drawn and the weight division is never reached.
                    for (int k = fromIndex; k < toIndex; k++)
                    {
                        double weight = (k - fromIndex) / (double)(toIndex - fromIndex);
                        Color blended = linBlendCol(previtem.Value.Value, item.Value, weight);
                        using (Pen pen = new Pen(blended))
                            g.DrawLine(pen, k, 0, k, (height - 1));
                    }

                    // The segment loop stops short of the last column, so that column is painted
                    // only when the last key is exactly 1.0.
                    if (item.Key == 1.0)
                        using (Pen pen = new Pen(item.Value))
                            g.DrawLine(pen, width - 1, 0, width - 1, height - 1);
                }

                previtem = item;
            }

        }

        /// <summary>
        /// Points are read into a fresh picker and swapped in only after the whole file is read, so
        /// a failed read keeps the current points.
        /// </summary>
        private void mitImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog diag = new OpenFileDialog();

            diag.DefaultExt = "trf";
            diag.Filter = "Transfer function file (*.trf)|*.trf|All files (*.*)|*.*";
            diag.RestoreDirectory = true;
            diag.Title = "Import transfer function";


            if (diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TransferPicker newpicker = new TransferPicker();
                SortedList<double, Color> data = newpicker.getTransferData();
                // Drops the default end points; the file supplies every point.
                data.Clear();

                // File layout: an Int32 point count, then for each point an 8-byte double key
                // followed by the A, R, G, B bytes, matching mitExport_Click. A repeated key makes
                // SortedList.Add throw, and the file is closed all the same.
                using (System.IO.FileStream stream = new System.IO.FileStream(diag.FileName, System.IO.FileMode.Open))
                {
                    byte[] buffer = new byte[4];
                    stream.Read(buffer, 0, buffer.Length);
                    // BitConverter uses the machine's byte order, as export does.
                    int length = BitConverter.ToInt32(buffer, 0);

                    for (int k=0; k < length; k++)
                    {
                        byte[] buffer2 = new byte[8];
                        stream.Read(buffer2, 0, buffer2.Length);
                        double key = BitConverter.ToDouble(buffer2, 0);
                        byte[] buffer3 = new byte[4];
                        stream.Read(buffer3, 0, buffer3.Length);

                        data.Add(key, Color.FromArgb(buffer3[0], buffer3[1], buffer3[2], buffer3[3]));
                    }
                }

                // The new picker starts with no selection.
                transp = newpicker;
                OnTransferChanged();
            }

            diag.Dispose();
        }

        /// <summary>
        /// Writes the point count, then each point in ascending key order.
        /// </summary>
        private void mitExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog diag = new SaveFileDialog();

            diag.DefaultExt = "trf";
            diag.AddExtension = true;
            diag.Filter = "Transfer function file (*.trf)|*.trf|All files (*.*)|*.*";
            diag.RestoreDirectory = true;
            diag.Title = "Export transfer function";

            if (diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SortedList<double, Color> data = transp.getTransferData();
                byte[] len = BitConverter.GetBytes(data.Count);
                // FileMode.Create replaces any existing file of that name.
                System.IO.FileStream stream = new System.IO.FileStream(diag.FileName, System.IO.FileMode.Create);

                stream.Write(len, 0, len.Length);

                foreach (KeyValuePair<double, Color> item in data) //SortedList type is KeyValuePair
                {
                    byte[] key = BitConverter.GetBytes(item.Key);
                    stream.Write(key, 0, key.Length);
                    stream.WriteByte(item.Value.A);
                    stream.WriteByte(item.Value.R);
                    stream.WriteByte(item.Value.G);
                    stream.WriteByte(item.Value.B);
                }

                stream.Close(); //Stream schließen
                stream.Dispose();
            }
            diag.Dispose();
        }

    }
}
