/*
 * Runs the viewer's jobs end to end against the one main window that the Viewer fixture shares
 * across the collection. Each test clicks menu items by their field names, answers the next modal
 * dialog in advance through Answer, sends mouse events, and then checks fields of the form and of
 * the logic object, or colours sampled from the drawn picture. The window and its menu check marks
 * carry over from one test to the next. So each test picks the view it needs, the constructor
 * calls ResetFunction first, and toggles a test switches on are switched back before it ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Taltalia;
using Xunit;

/// <summary>One test a job of the program, driven through its main window as a user drives it.</summary>
[Collection("viewer")]
public class JobTests
{
    private readonly Viewer v;

    /// <summary>
    /// xUnit builds a new instance for every test but hands each one the same collection fixture,
    /// so this ResetFunction call runs once before every test.
    /// </summary>
    public JobTests(Viewer viewer)
    {
        v = viewer;
        v.ResetFunction();
    }

    /// <summary>
    /// Built from red, green and blue only, so it is opaque and unnamed. Color equality also
    /// compares names, so a named BackColor could never equal a sampled pixel.
    /// </summary>
    private Color Background
    {
        get { return Color.FromArgb(v.Form.BackColor.R, v.Form.BackColor.G, v.Form.BackColor.B); }
    }

    /// <summary>
    /// The free 3D view has to be chosen first; the second click picks how that view renders.
    /// </summary>
    private void Show3D(string shaderItem)
    {
        v.Click(v.Form, "freeToolStripMenuItem");
        v.Click(v.Form, shaderItem);
    }

    /// <summary>
    /// Manual slicing may still be checked from an earlier test on the shared window, so it is
    /// switched off here and the slice moves by itself.
    /// </summary>
    private void ShowAxis(string axisItem)
    {
        v.Click(v.Form, axisItem);
        if (v.Run(() => Viewer.Get<ToolStripMenuItem>(v.Form, "manualSlicingToolStripMenuItem").Checked))
            v.Click(v.Form, "manualSlicingToolStripMenuItem");
    }

    [Fact]
    public void Start_OpensTheMainWindowAndStartsOpenGL()
    {
        Assert.Equal("Taltalia", v.Form.Text);
        MenuStrip menu = Viewer.Get<MenuStrip>(v.Form, "menuStrip1");
        Assert.Equal(new[] { "File", "Show", "View", "Axis View", "3D View", "Volume" },
            v.Run(() => menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
        // Any shader that failed to compile or link, and any GL error, would be printed here too.
        Assert.Equal("FBO COMPLETE\nFBO COMPLETE\n", v.StartOutput.Replace("\r", ""));
        // The timer that keeps the view redrawing must be running after start.
        Assert.True(v.Run(() => Viewer.Get<Timer>(v.Form, "invalidtimer").Enabled));

        // A shader that fails to compile prints the compiler's log.
        string broken = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The missing ';' after ftransform() makes the vertex shader fail to compile, while the
        // fragment shader is valid.
        File.WriteAllText(broken + ".vert", "void main() { gl_Position = ftransform() }");
        File.WriteAllText(broken + ".frag", "void main() { gl_FragColor = vec4(1.0); }");
        var log = new StringWriter();
        TextWriter output = Console.Out;
        // Console output is captured because a failed compile reports only by printing its log.
        Console.SetOut(log);
        // Both files share one random base name, and Shader is given that name without an
        // extension.
        v.Run(() => new Shader(broken, Viewer.Get<CSGL12.GL>(v.Logic, "gl")).delete());
        Console.SetOut(output);
        Assert.Contains("syntax error", log.ToString());
    }

    [Fact]
    public void FileOpen_LoadsAVolume_ReportsABadFile_AndLoadsNothingWhenCancelled()
    {
        Show3D("compositingToolStripMenuItem");
        // Registered before the click, so it handles the file dialog the click opens.
        v.Answer(dialog => Viewer.Choose(dialog, Viewer.Ball));
        v.Click(v.Form, "öffnenToolStripMenuItem");
        Dat3dTexture loaded = Viewer.Get<Dat3dTexture>(v.Logic, "volumeData");
        // The ball volume is 16 by 16 by 12 voxels.
        Assert.Equal(new[] { 16, 16, 12 }, new[] { loaded.X, loaded.Y, loaded.Z });
        Assert.NotEqual(Background, v.Pixel(0.5, 0.5));

        // A 2x2x2 volume with every voxel 7, which the program rejects with a message box.
        string flat = Viewer.Volume(2, 2, 2, (x, y, z) => 7);
        string caption = null;
        v.Answer(dialog =>
        {
            // Queued from inside the file dialog's handler, so it waits for the message box that
            // opens after that dialog has closed.
            v.Answer(message => { caption = message.Text; message.Close(); });
            Viewer.Choose(dialog, flat);
        });
        v.Click(v.Form, "öffnenToolStripMenuItem");
        Assert.Equal("Texture load failure", caption);

        v.Answer(dialog => Viewer.Press(dialog, "Cancel"));
        v.Click(v.Form, "öffnenToolStripMenuItem");
        // Same object: a cancelled dialog keeps the old volume and it is still drawn.
        Assert.Same(loaded, Viewer.Get<Dat3dTexture>(v.Logic, "volumeData"));
        Assert.NotEqual(Background, v.Pixel(0.5, 0.5));
    }

    [Fact]
    public void ThreeDView_CompositingShowsTheVolumeOnTheFormsColour()
    {
        v.Load(Viewer.Ball);
        Show3D("compositingToolStripMenuItem");
        // The corner lies outside the volume's projection and shows the form's colour.
        Assert.Equal(Background, v.Pixel(0.02, 0.02));
        Color inside = v.Pixel(0.5, 0.5);
        // Composited, the centre's red channel is under half of the background's red.
        Assert.True(inside.R < Background.R / 2, "the ball's centre is dark: " + inside);
    }

    [Fact]
    public void ThreeDView_AveragingShowsTheVolumeOtherwise()
    {
        v.Load(Viewer.Ball);
        Show3D("compositingToolStripMenuItem");
        Color composited = v.Pixel(0.5, 0.5);
        Show3D("averagingToolStripMenuItem");
        Color averaged = v.Pixel(0.5, 0.5);
        Assert.NotEqual(Background, averaged);
        Assert.NotEqual(composited, averaged);
        Assert.Equal(Background, v.Pixel(0.02, 0.02));
    }

    [Fact]
    public void LeftDrag_Rotates_AndFlipControlReversesIt()
    {
        Show3D("compositingToolStripMenuItem");
        foreach (int sign in new[] { 1, -1 })
        {
            // Read fresh on each pass, since the first pass changes both angles.
            float y = Viewer.Get<float>(v.Logic, "view3dRotY"), z = Viewer.Get<float>(v.Logic, "view3dRotZ");
            v.Mouse(v.View, "MouseDown", MouseButtons.Left, 100, 100);
            v.Mouse(v.View, "MouseMove", MouseButtons.Left, 110, 104);
            v.Mouse(v.View, "MouseUp", MouseButtons.Left, 110, 104);
            // A drag of +10 in x and +4 in y lowers rotY by 10 and rotZ by 4. With both flips on,
            // the second pass raises them by 10 and 4 instead.
            Assert.Equal(y - sign * 10, Viewer.Get<float>(v.Logic, "view3dRotY"));
            Assert.Equal(z - sign * 4, Viewer.Get<float>(v.Logic, "view3dRotZ"));
            // Clicking both flips once per pass, twice in all, leaves them as they were for later
            // tests.
            v.Click(v.Form, "horizontalToolStripMenuItem");
            v.Click(v.Form, "verticalToolStripMenuItem");
        }
    }

    [Fact]
    public void RightDrag_ZoomsWithinItsLimits()
    {
        Show3D("compositingToolStripMenuItem");
        Assert.Equal(2f, Viewer.Get<float>(v.Logic, "perspectiveHalfAxis"));
        // The first move is measured from 0 and would pass the limit of 2.0, so it only sets
        // the reference; the next one zooms in by 0.5, and one past 0.6 is dropped.
        foreach (int y in new[] { 100, 50, -100 })
            v.Mouse(v.View, "MouseMove", MouseButtons.Right, 10, y);
        v.Mouse(v.View, "MouseUp", MouseButtons.Right, 10, -100);
        // Zoomed in from 2.0 to 1.5: 50 pixels up changed the half axis by 0.5.
        Assert.Equal(1.5f, Viewer.Get<float>(v.Logic, "perspectiveHalfAxis"));

        foreach (int y in new[] { 0, 50 })
            v.Mouse(v.View, "MouseMove", MouseButtons.Right, 10, y);
        v.Mouse(v.View, "MouseUp", MouseButtons.Right, 10, 50);
        // The second drag ends back at 2.0, the starting value.
        Assert.Equal(2f, Viewer.Get<float>(v.Logic, "perspectiveHalfAxis"));
    }

    [Fact]
    public void AxisView_ShowsASliceThatStepsByItself()
    {
        v.Load(Viewer.Ball);
        ShowAxis("xToolStripMenuItem");
        // In axis view the axis menu is enabled and the 3D view menu is not.
        Assert.True(v.Run(() => Viewer.Get<ToolStripMenuItem>(v.Form, "axisViewToolStripMenuItem").Enabled));
        Assert.False(v.Run(() => Viewer.Get<ToolStripMenuItem>(v.Form, "dViewToolStripMenuItem").Enabled));
        Assert.Equal(Background, v.Pixel(0.02, 0.02));
        // Twenty-four frames with no repaint of the timer in between, more than one sweep across
        // the 16 slices: the slice steps both ways and passes through the ball.
        var positions = new List<float>();
        bool ballSeen = false;
        v.Run(() =>
        {
            // Each Pixel call draws and reads one frame, and all 24 run inside one Run call.
            for (int frame = 0; frame < 24; frame++)
            {
                ballSeen |= v.Pixel(0.5, 0.5) != Background;
                positions.Add(v.Logic.getSlicingPosition());
            }
        });
        Assert.True(ballSeen);
        // Sign of each step between consecutive frames. Both +1 and -1 mean the slice turned back
        // at an end of the volume.
        var steps = positions.Zip(positions.Skip(1), (a, b) => Math.Sign(b - a)).ToList();
        Assert.Contains(1, steps);
        Assert.Contains(-1, steps);
    }

    [Fact]
    public void ManualSlicing_TheTrackBarPicksTheSlice_UntilItIsTurnedOff()
    {
        v.Load(Viewer.Ball);
        ShowAxis("yToolStripMenuItem");
        TrackBar bar = Viewer.Get<TrackBar>(v.Form, "trackBar1");
        v.Click(v.Form, "manualSlicingToolStripMenuItem");
        Assert.True(v.Run(() => bar.Visible));
        // The ball has 16 slices along Y, so the bar runs from 0 to 15.
        Assert.Equal(15, v.Run(() => bar.Maximum));
        v.Run(() => bar.Value = 5);
        v.Pixel(0.5, 0.5);
        v.Pixel(0.5, 0.5);
        // Value 5 of 15 gives position 5/15 ≈ 0.3333, compared to 4 decimal places.
        Assert.Equal(5f / 15, v.Run(() => v.Logic.getSlicingPosition()), 4);

        v.Click(v.Form, "manualSlicingToolStripMenuItem");
        Assert.False(v.Run(() => bar.Visible));
        v.Pixel(0.5, 0.5);
        // Once manual slicing is off, the next frame moves the slice on by itself, away from 5/15.
        Assert.NotEqual(5f / 15, v.Run(() => v.Logic.getSlicingPosition()), 4);
    }

    [Fact]
    public void FlipAxis_MirrorsTheSlice()
    {
        // Dense to the right along X: in the Z view that is the right of the picture.
        v.Load(Viewer.Volume(8, 8, 4, (x, y, z) => x * 100));
        ShowAxis("zToolStripMenuItem");
        // The denser right side draws darker, so its red is lower than the left's.
        Assert.True(v.Pixel(0.25, 0.5).R > v.Pixel(0.75, 0.5).R);
        v.Click(v.Form, "flipXToolStripMenuItem");
        Assert.True(v.Pixel(0.25, 0.5).R < v.Pixel(0.75, 0.5).R);
        // The second click turns the flip off again for later tests.
        v.Click(v.Form, "flipXToolStripMenuItem");
        Assert.True(v.Pixel(0.25, 0.5).R > v.Pixel(0.75, 0.5).R);
    }

    /// <summary>
    /// Called straight into libGL because the GL wrapper offers no glGetTexParameteriv.
    /// </summary>
    [DllImport("libGL.so.1")] static extern void glBindTexture(int target, int texture);
    [DllImport("libGL.so.1")] static extern void glGetTexParameteriv(int target, int pname, int[] param);

    /// <summary>
    /// Draws one frame first so the menu choice has reached the texture. It then binds the volume
    /// texture on GL_TEXTURE_3D (0x806F), reads its GL_TEXTURE_MAG_FILTER (0x2800), and unbinds so
    /// the program's own binding state is left at 0.
    /// </summary>
    private int VolumeFilter()
    {
        v.Pixel(0.5, 0.5);
        return v.Run(() =>
        {
            int[] filter = new int[1];
            glBindTexture(0x806F, Viewer.Get<int>(v.Logic, "volumeTextureHandle"));
            glGetTexParameteriv(0x806F, 0x2800, filter);
            glBindTexture(0x806F, 0);
            return filter[0];
        });
    }

    [Fact]
    public void Interpolation_SetsTheVolumeFilter()
    {
        v.Load(Viewer.Ball);
        v.Click(v.Form, "nearestToolStripMenuItem");
        // 0x2600 is GL_NEAREST and 0x2601 below is GL_LINEAR. Each choice also clears the other's
        // check mark.
        Assert.Equal(0x2600, VolumeFilter());
        Assert.False(v.Run(() => Viewer.Get<ToolStripMenuItem>(v.Form, "linearToolStripMenuItem").Checked));
        v.Click(v.Form, "linearToolStripMenuItem");
        Assert.Equal(0x2601, VolumeFilter());
        Assert.False(v.Run(() => Viewer.Get<ToolStripMenuItem>(v.Form, "nearestToolStripMenuItem").Checked));
    }

    [Fact]
    public void ShowTransferModifier_ShowsAndHidesIt_AndClosingHidesIt()
    {
        ToolStripMenuItem item = Viewer.Get<ToolStripMenuItem>(v.Form, "transferModifierToolStripMenuItem");
        v.Click(v.Form, "transferModifierToolStripMenuItem");
        Assert.True(v.Run(() => v.Transfer.Visible && item.Checked));
        v.Click(v.Form, "transferModifierToolStripMenuItem");
        Assert.False(v.Run(() => v.Transfer.Visible || item.Checked));
        v.Click(v.Form, "transferModifierToolStripMenuItem");
        v.Run(() => v.Transfer.Close());
        // Closing the transfer window hides it and unchecks the item; it is not disposed, so it
        // can be shown again.
        Assert.False(v.Run(() => v.Transfer.Visible || item.Checked || v.Transfer.IsDisposed));
    }

    private int BarHeight(Bitmap histogram, double value)
    {
        // Maps a value in 0..1 to a histogram column, truncating: with a width of 256, 1/3 gives
        // column 85.
        int x = (int)(value * (histogram.Width - 1));
        // The bar's height is the number of light gray pixels in that column.
        return Enumerable.Range(0, histogram.Height).Count(y => histogram.GetPixel(x, y).ToArgb() == Color.LightGray.ToArgb());
    }

    [Fact]
    public void TransferModifier_ShowsALogHistogramOfTheVolume()
    {
        v.Load(Viewer.Ball);
        Bitmap histogram = v.Run(() => new Bitmap(v.Histogram.Image));
        // Most voxels lie outside the ball (0), fewer in its shell (1/3), fewest in the core (1).
        Assert.True(BarHeight(histogram, 0) > BarHeight(histogram, 1.0 / 3));
        Assert.True(BarHeight(histogram, 1.0 / 3) > BarHeight(histogram, 1));
        Assert.True(BarHeight(histogram, 1) > 0);
        // No voxel has value 0.5, so its column has no bar.
        Assert.Equal(0, BarHeight(histogram, 0.5));
        // The bar at value 0 reaches the bottom-left pixel.
        Assert.Equal(Color.LightGray.ToArgb(), histogram.GetPixel(0, histogram.Height - 1).ToArgb());
    }

    [Fact]
    public void TransferModifier_DraggingAnOuterPointChangesOnlyItsOpacity_AndTheViewFollows()
    {
        v.Load(Viewer.Ball);
        ShowAxis("zToolStripMenuItem");
        v.Click(v.Form, "manualSlicingToolStripMenuItem");
        // Inside the slice's quad, but outside the ball: value 0, transparent at first.
        Assert.Equal(Background, v.Pixel(0.22, 0.12));

        int w = v.Histogram.Width, h = v.Histogram.Height;
        // Grabs the point at value 0, which starts at opacity 0 in the bottom-left corner.
        v.Mouse(v.Histogram, "MouseDown", MouseButtons.Left, 0, h - 1);
        // Moved halfway right and to the top: only its opacity follows, to 1, while it stays at
        // value 0.
        v.Mouse(v.Histogram, "MouseMove", MouseButtons.Left, w / 2, 0);
        // The table of 3 entries is now fully opaque: the point at 0 is at 1 and the far end
        // already was.
        Assert.Equal(new[] { 1f, 1f, 1f }, v.Alphas(3));
        // Value 0 is now opaque black, so the area outside the ball turns black.
        Assert.Equal(Color.Black.ToArgb(), v.Pixel(0.22, 0.12).ToArgb());
        // Switches manual slicing back off for later tests.
        v.Click(v.Form, "manualSlicingToolStripMenuItem");
    }

    [Fact]
    public void TransferModifier_DoubleClickAddsAPoint_AndRightClickDeletesTheSelectedOne()
    {
        int w = v.Histogram.Width, h = v.Histogram.Height;
        // Answers the colour dialog that the double-click opens.
        v.Answer(colours => Viewer.Press(colours, "OK"));
        v.Mouse(v.Histogram, "MouseDoubleClick", MouseButtons.Left, w / 2, h / 4);
        // The new point sits at value 0.5, three quarters up, so entry 1 of a 3-entry table is
        // near 0.75.
        Assert.InRange(v.Alphas(3)[1], 0.7f, 0.8f);

        MenuItem delete = v.Histogram.ContextMenu.MenuItems[0];
        string caption = null;
        foreach (Point at in new[] { new Point(0, 0), new Point(0, h - 1) })
        {
            v.Mouse(v.Histogram, "MouseDown", MouseButtons.Right, at.X, at.Y);
            v.Answer(message => { caption = message.Text; message.Close(); });
            v.Run(() => delete.PerformClick());
            // A right-click on empty space selects nothing. One at the bottom-left selects the end
            // point at value 0, which cannot be deleted. Either way the point stays, as checked
            // next.
            Assert.Equal(at.Y == 0 ? "No selection" : "Invalid selection", caption);
        }
        Assert.InRange(v.Alphas(3)[1], 0.7f, 0.8f);

        v.Mouse(v.Histogram, "MouseDown", MouseButtons.Right, w / 2, h / 4);
        v.Run(() => delete.PerformClick());
        // With the middle point gone, opacity runs straight from 0 to 1 again: 0, 0.5, 1 after
        // rounding.
        Assert.Equal(new[] { 0f, 0.5f, 1f }, v.Alphas(3).Select(a => (float)Math.Round(a, 1)));
    }

    [Fact]
    public void ExportFunction_WritesThePointsToATrfFile()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".trf");
        v.Answer(dialog => Viewer.Choose(dialog, path));
        v.Click(v.Transfer, "mitExport");
        // The file holds an int count, then for each point a double position and four bytes, all
        // little-endian. A reset function has 2 points: at 0.0 all zero, and at 1.0 bytes 255, 0,
        // 0, 0.
        var expected = new List<byte>(BitConverter.GetBytes(2));
        expected.AddRange(BitConverter.GetBytes(0.0));
        expected.AddRange(new byte[] { 0, 0, 0, 0 });
        expected.AddRange(BitConverter.GetBytes(1.0));
        expected.AddRange(new byte[] { 255, 0, 0, 0 });
        Assert.Equal(expected, File.ReadAllBytes(path));
    }

    [Fact]
    public void ImportFunction_ReplacesTheFunction()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".trf");
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(3);
            w.Write(0.0); w.Write(new byte[] { 0, 0, 0, 0 });
            w.Write(0.5); w.Write(new byte[] { 255, 255, 0, 0 });
            w.Write(1.0); w.Write(new byte[] { 0, 0, 0, 255 });
        }
        v.Answer(dialog => Viewer.Choose(dialog, path));
        v.Click(v.Transfer, "mitImport");
        float[] rgba = v.Run(() => v.Transfer.generateRGBATransferFunction(3, TransferModifier.InterpolateMode.Linear));
        // The bytes are read in the order alpha, red, green, blue. So 255, 255, 0, 0 at 0.5 gives
        // RGBA (1, 0, 0, 1), and 0, 0, 0, 255 at 1.0 gives (0, 0, 1, 0).
        Assert.Equal(new[] { 0f, 0f, 0f, 0f, 1f, 0f, 0f, 1f, 0f, 0f, 1f, 0f }, rgba);

        // Two points closer than one entry of the view's table: the later one fills that entry.
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(4);
            w.Write(0.0); w.Write(new byte[] { 0, 0, 0, 0 });
            w.Write(0.5); w.Write(new byte[] { 255, 255, 0, 0 });
            w.Write(0.50001); w.Write(new byte[] { 255, 0, 0, 255 });
            w.Write(1.0); w.Write(new byte[] { 255, 0, 0, 0 });
        }
        v.Answer(dialog => Viewer.Choose(dialog, path));
        v.Click(v.Transfer, "mitImport");
        rgba = v.Run(() => v.Transfer.generateRGBATransferFunction(4096, TransferModifier.InterpolateMode.Linear));
        // Entry 2047 (floats 4·2047 to 4·2047+3) holds the point at 0.50001: bytes 255, 0, 0, 255
        // give (0, 0, 1, 1), not the red of the point at 0.5.
        Assert.Equal(new[] { 0f, 0f, 1f, 1f }, rgba.Skip(4 * 2047).Take(4));
    }

    [Fact]
    public void Resizing_TheViewAndBothFbosFollow()
    {
        v.Load(Viewer.Ball);
        Show3D("compositingToolStripMenuItem");
        Size size = v.Run(() => v.Form.Size);
        try
        {
            v.Run(() => v.Form.Size = new Size(size.Width + 400, size.Height + 200));
            // The X window takes the new size with the first frame; the one after shows it.
            v.Pixel(0.5, 0.5);
            Assert.Equal(Background, v.Pixel(0.02, 0.02));
            Assert.NotEqual(Background, v.Pixel(0.5, 0.5));
        }
        finally
        {
            // Put back in finally, so later tests draw at the old size even when an assertion
            // fails.
            v.Run(() => v.Form.Size = size);
        }
    }
}
