/*
 * A main window that forwards menu, mouse, resize and timer events to one Renderlogic object
 * drawing into an OpenGL control, and keeps menu check marks and a slice trackbar in step with
 * that render state. Drawing starts only once the control reports OpenGL as started: that handler
 * calls renderlogic.init() and then enables the 40 ms timer, whose ticks invalidate the control so
 * each Paint calls renderlogic.paint(). View switches pass an index (0, 1, 2 for the X, Y, Z axis
 * views, 3 for the free 3D view). The trackbar maps integer positions 0..range onto a fractional
 * slicing position.
 */
namespace Taltalia {
    using System;
    using System.Windows.Forms;
    
    /**
     * Main form which contains the display and the main menu.
     */
    public partial class Form1 : Form {
        Renderlogic renderlogic;
        /// <summary>
        /// Obtained through getInstance rather than constructed, so this form subscribes to a
        /// shared instance's visibility and transfer-change events.
        /// </summary>
        TransferModifier transmod;
        
        public Form1() {
            InitializeComponent();
            // Must follow InitializeComponent, since mCSGL12Control1 is only created there.
            renderlogic = new Renderlogic(mCSGL12Control1, this.BackColor);
            transmod = TransferModifier.getInstance();
            transmod.VisibleChanged += new System.EventHandler(this.transmod_VisibleChanged);
            transmod.TransferChanged += new TransferModifier.TransferChangedEventHandler(this.transferFunction_Changed);
            
            //register event listeners
            this.xToolStripMenuItem.Click += new EventHandler(xToolStripMenuItem_Click);
            this.yToolStripMenuItem.Click += new EventHandler(yToolStripMenuItem_Click);
            this.zToolStripMenuItem.Click += new EventHandler(zToolStripMenuItem_Click);
            this.manualSlicingToolStripMenuItem.Click += new EventHandler(manualSlicingToolStripMenuItem_Click);
            // Setting trackBar1.Value or its range in initTrackBar can also raise this event,
            // which pushes the position back into renderlogic.
            this.trackBar1.ValueChanged += new EventHandler(this.trackBar1_ValueChanged);
            this.flipXToolStripMenuItem.Click += new EventHandler(this.flipXToolStripMenuItem_Click);
            this.flipYToolStripMenuItem.Click += new EventHandler(this.flipYToolStripMenuItem_Click);
            this.flipZToolStripMenuItem.Click += new EventHandler(this.flipZToolStripMenuItem_Click);
            this.freeToolStripMenuItem.Click += new EventHandler(this.freeToolStripMenuItem_Click);
            this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
            this.mCSGL12Control1.MouseMove += new MouseEventHandler(this.mCSGL12Control1_MouseMove);
            this.mCSGL12Control1.MouseUp += new MouseEventHandler(this.mCSGL12Control1_MouseUp);
            this.mCSGL12Control1.MouseDown += new MouseEventHandler(this.mCSGL12Control1_MouseDown);
            //deactivate onwards, as we start in 3D view
            this.axisViewToolStripMenuItem.Enabled = false;
        }
        
        /**
         * Mouse events for view.
         */
        private void mCSGL12Control1_MouseDown(object sender, MouseEventArgs e) {
            // Only a left press is forwarded; a right drag needs no start point because zoom uses
            // just the current Y coordinate.
            if (e.Button.Equals(MouseButtons.Left))
                renderlogic.mouseButtonLeftClicked(e.X, e.Y);
        }
        
        private void mCSGL12Control1_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button.Equals(MouseButtons.Left))
                renderlogic.mouseButtonLeftReleased();
            else if (e.Button.Equals(MouseButtons.Right))
                renderlogic.mouseButtonRightReleased();
        }
        
        private void mCSGL12Control1_MouseMove(object sender, MouseEventArgs e) {
            // During a move e.Button holds every pressed button, so with left and right held
            // together neither Equals matches and the move is ignored.
            if (e.Button.Equals(MouseButtons.Left))
                renderlogic.controlViewAngle(e.X, e.Y);
            else if (e.Button.Equals(MouseButtons.Right))
                renderlogic.controlZoom(e.Y);
        }
        
        private void Form1_SizeChanged(object sender, EventArgs e) {
            renderlogic.sizeChanged();
        }

        private void Form1_Load(object sender, EventArgs e) {
            this.mCSGL12Control1.Paint += new PaintEventHandler(this.mCSGL12Control1_Paint);
            // Hooked in Load rather than the constructor; OpenGLStarted then drives init and the
            // timer.
            mCSGL12Control1.OpenGLStarted += new CSGL12.CSGL12Control.DelegateOpenGLStarted(mCSGL12Control1_OpenGLStarted);
        }

        private void mCSGL12Control1_OpenGLStarted(CSGL12.CSGL12Control sender) {
            // init runs before the timer is enabled, so timer-driven repaints only begin after
            // renderlogic is initialised.
            renderlogic.init();
            invalidtimer.Enabled = true;
        }

        private void invalidtimer_Tick(object sender, EventArgs e) {
            mCSGL12Control1.Invalidate();
        }

        private void mCSGL12Control1_Paint(object sender, PaintEventArgs e) {
            renderlogic.paint();
        }

        
        /**
         * Event handling for the menu events.
         */
        private void öffnenToolStripMenuItem_Click(object sender, EventArgs e) {
            OpenFileDialog fd = new OpenFileDialog();
            fd.DefaultExt = "dat";
            fd.Filter = "Data file (*.dat)|*.dat|All files (*.*)|*.*";
            fd.RestoreDirectory = true;
            fd.Title = "Import data file";
            // The dialog result is not read; on cancel FileName stays empty, which is what makes
            // the check below skip loading.
            fd.ShowDialog();
            
            if (!String.IsNullOrEmpty(fd.FileName)) {
                try {
                    renderlogic.loadTextureFile(fd.FileName);
                } catch(Exception ex) {
                    // Any load exception is reported in a message box and the form stays usable.
                    MessageBox.Show("Texture file could not be loaded: " + ex.Message, "Texture load failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // Runs whether or not loading succeeded, so the trackbar reflects whatever slicing
            // range renderlogic now reports.
            initTrackBar();
        }
        
        private void transmod_VisibleChanged(object sender, EventArgs e) {
            transferModifierToolStripMenuItem.Checked = transmod.Visible;
        }

        private void transferModifierToolStripMenuItem_Click(object sender, EventArgs e) {
            // This item has no CheckOnClick, so Checked still shows the window's visibility; the
            // VisibleChanged handler updates the check after Hide or Show.
            if (transferModifierToolStripMenuItem.Checked)
                transmod.Hide();
            else
                transmod.Show();
        }

        private void xToolStripMenuItem_Click(object sender, EventArgs e) {
            // In an axis view the 3D View menu is disabled and the Axis View menu enabled; the Y
            // and Z handlers below repeat this with indices 1 and 2.
            dViewToolStripMenuItem.Enabled = false;
            axisViewToolStripMenuItem.Enabled = true;
            renderlogic.switchView(0);
            freeToolStripMenuItem.Checked = false;
            xToolStripMenuItem.Checked = true;
            yToolStripMenuItem.Checked = false;
            zToolStripMenuItem.Checked = false;
            // The range is refreshed for the new axis before the trackbar is shown, and it is
            // shown only if manual slicing is checked.
            initTrackBar();
            if (manualSlicingToolStripMenuItem.Checked)
                trackBar1.Show();
        }

        private void yToolStripMenuItem_Click(object sender, EventArgs e) {
            dViewToolStripMenuItem.Enabled = false;
            axisViewToolStripMenuItem.Enabled = true;
            renderlogic.switchView(1);
            freeToolStripMenuItem.Checked = false;
            xToolStripMenuItem.Checked = false;
            yToolStripMenuItem.Checked = true;
            zToolStripMenuItem.Checked = false;
            initTrackBar();
            if (manualSlicingToolStripMenuItem.Checked)
                trackBar1.Show();
        }

        private void zToolStripMenuItem_Click(object sender, EventArgs e) {
            dViewToolStripMenuItem.Enabled = false;
            axisViewToolStripMenuItem.Enabled = true;
            renderlogic.switchView(2);
            freeToolStripMenuItem.Checked = false;
            xToolStripMenuItem.Checked = false;
            yToolStripMenuItem.Checked = false;
            zToolStripMenuItem.Checked = true;
            initTrackBar();
            if (manualSlicingToolStripMenuItem.Checked)
                trackBar1.Show();
        }

        private void freeToolStripMenuItem_Click(object sender, EventArgs e) {
            dViewToolStripMenuItem.Enabled = true;
            axisViewToolStripMenuItem.Enabled = false;
            // The trackbar is hidden but the manual slicing check is kept, so the bar reappears on
            // the next axis view.
            renderlogic.switchView(3);
            freeToolStripMenuItem.Checked = true;
            xToolStripMenuItem.Checked = false;
            yToolStripMenuItem.Checked = false;
            zToolStripMenuItem.Checked = false;
            trackBar1.Hide();
        }

        private void flipXToolStripMenuItem_Click(object sender, EventArgs e) {
            // The flip items use CheckOnClick, so Checked has already been toggled when Click
            // fires and holds the new state.
            renderlogic.setFlipX(flipXToolStripMenuItem.Checked);
        }

        private void flipYToolStripMenuItem_Click(object sender, EventArgs e) {
            renderlogic.setFlipY(flipYToolStripMenuItem.Checked);
        }

        private void flipZToolStripMenuItem_Click(object sender, EventArgs e) {
            renderlogic.setFlipZ(flipZToolStripMenuItem.Checked);
        }

        private void manualSlicingToolStripMenuItem_Click(object sender, EventArgs e) {
            // Without CheckOnClick the handler toggles the check itself; unchecking returns
            // renderlogic to automatic slicing.
            if (manualSlicingToolStripMenuItem.Checked) {
                manualSlicingToolStripMenuItem.Checked = false;
                renderlogic.setAutoSlicing(true);
                trackBar1.Hide();
            } else {
                manualSlicingToolStripMenuItem.Checked = true;
                renderlogic.setAutoSlicing(false);
                trackBar1.Show();
                initTrackBar();
            }
        }

        private void initTrackBar() {
            // A range of zero or less disables the bar instead of setting an empty range.
            if (renderlogic.getSlicingRange() > 0) {
                trackBar1.Enabled = true;
                trackBar1.SmallChange = 1;
                trackBar1.LargeChange = 1;
                // The range must be set before Value, because a Value outside Minimum..Maximum
                // throws ArgumentOutOfRangeException.
                trackBar1.SetRange(0, renderlogic.getSlicingRange());
                float pos = renderlogic.getSlicingPosition();
                // The fractional position is scaled and truncated: position 0.5 with range 99
                // gives 49.5, stored as 49.
                trackBar1.Value = (int) (pos * renderlogic.getSlicingRange());
            } else {
                trackBar1.Enabled = false;
            }
        }

        private void trackBar1_ValueChanged(object sender, EventArgs e) {
            // Converts back to a fraction: value 25 with range 100 gives 0.25.
            renderlogic.setSlicingPosition((float) trackBar1.Value / (float) renderlogic.getSlicingRange());
        }

        private void transferFunction_Changed(Object sender, EventArgs e) {
            // Each transfer function change rebuilds the 1D texture used by renderlogic.
            renderlogic.reload1dTexture();
        }

        private void compositingToolStripMenuItem_Click(object sender, EventArgs e) {
            // Shader 0 is compositing and 1 averaging; these items lack CheckOnClick, so both
            // handlers set both check marks to keep them exclusive.
            renderlogic.setShader(0);
            compositingToolStripMenuItem.Checked = true;
            averagingToolStripMenuItem.Checked = false;
        }

        private void averagingToolStripMenuItem_Click(object sender, EventArgs e) {
            renderlogic.setShader(1);
            compositingToolStripMenuItem.Checked = false;
            averagingToolStripMenuItem.Checked = true;
        }

        private void verticalToolStripMenuItem_Click(object sender, EventArgs e) {
            // CheckOnClick has already toggled Checked; the vertical item drives the Y switch and
            // the horizontal item the X switch.
            if (verticalToolStripMenuItem.Checked)
                renderlogic.setYSwitch(true);
            else
                renderlogic.setYSwitch(false);
        }

        private void horizontalToolStripMenuItem_Click(object sender, EventArgs e) {
            if (horizontalToolStripMenuItem.Checked)
                renderlogic.setXSwitch(true);
            else
                renderlogic.setXSwitch(false);
        }

        private void linearToolStripMenuItem_Click(object sender, EventArgs e) {
            // true selects linear and false nearest interpolation; each handler clears the other
            // item's check.
            renderlogic.setInterpolation(true);
            nearestToolStripMenuItem.Checked = false;
        }

        private void nearestToolStripMenuItem_Click(object sender, EventArgs e) {
            renderlogic.setInterpolation(false);
            linearToolStripMenuItem.Checked = false;
        }
    }
}
