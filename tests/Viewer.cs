using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Taltalia;
using Xunit;

/// <summary>
/// Starts the program's main window on a UI thread of its own, as Taltalia.Main does, waits until
/// OpenGL has started, and runs each step of a test on that thread.
/// </summary>
public sealed class Viewer : IDisposable
{
    /// <summary>What the program printed while it started.</summary>
    public string StartOutput;
    public Form1 Form;
    internal Renderlogic Logic;
    public TransferModifier Transfer;
    public Control View;
    public PictureBox Histogram;

    public Viewer()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        var started = new ManualResetEventSlim();
        var ui = new Thread(() =>
        {
            Form = new Form1();
            var view = Get<CSGL12.CSGL12Control>(Form, "mCSGL12Control1");
            // Added after Form1's own Load handler, so this runs after renderlogic.init().
            Form.Load += (s, e) => view.OpenGLStarted += c => started.Set();
            Application.Run(Form);
        });
        ui.IsBackground = true;
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Assert.True(started.Wait(30000), "OpenGL did not start");
        Logic = Get<Renderlogic>(Form, "renderlogic");
        Transfer = Get<TransferModifier>(Form, "transmod");
        View = Get<Control>(Form, "mCSGL12Control1");
        Histogram = Get<PictureBox>(Transfer, "picHist");
        StartOutput = output.ToString();
    }

    public void Dispose()
    {
        Run(() => Form.Close());
    }

    public static T Get<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public void Run(Action step)
    {
        Form.Invoke(step);
    }

    public T Run<T>(Func<T> step)
    {
        return (T)Form.Invoke(step);
    }

    /// <summary>Clicks the menu item that the field names, in Form1 or in the transfer modifier.</summary>
    public void Click(object owner, string item)
    {
        Run(() => Get<ToolStripMenuItem>(owner, item).PerformClick());
    }

    /// <summary>Raises a mouse event (MouseDown, MouseMove, MouseUp, MouseDoubleClick) on a control.</summary>
    public void Mouse(Control control, string evt, MouseButtons button, int x, int y)
    {
        Run(() => typeof(Control).GetMethod("On" + evt, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) }));
    }

    /// <summary>
    /// Answers the next modal window that the program opens (a file, colour or message dialog)
    /// from that window's own message loop; the answer gets the window.
    /// </summary>
    public void Answer(Action<Form> answer)
    {
        Run(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (dialog == null)
                    return;
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        });
    }

    /// <summary>Enters a path in a file dialog's file name box and presses Open or Save.</summary>
    public static void Choose(Form dialog, string path)
    {
        Find<ComboBox>(dialog, box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        Press(dialog, "Open", "Save");
    }

    /// <summary>Presses the dialog's button that shows one of the texts.</summary>
    public static void Press(Form dialog, params string[] texts)
    {
        Find<Button>(dialog, button => texts.Contains(button.Text.Replace("&", ""))).PerformClick();
    }

    private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            T found = child is T && match((T)child) ? (T)child : Find(child, match);
            if (found != null)
                return found;
        }
        return null;
    }

    [DllImport("libGL.so.1")] static extern void glReadBuffer(int mode);
    [DllImport("libGL.so.1")] static extern void glReadPixels(int x, int y, int width, int height, int format, int type, byte[] pixels);

    /// <summary>
    /// Paints the view and reads its pixel at (fx, fy) of its size, y from the top. The back buffer
    /// is read: after the swap, Mesa keeps the frame there.
    /// </summary>
    public Color Pixel(double fx, double fy)
    {
        return Run(() =>
        {
            View.Refresh();
            byte[] rgba = new byte[4];
            glReadBuffer(0x0405);
            glReadPixels((int)(fx * (View.Width - 1)), (int)((1 - fy) * (View.Height - 1)), 1, 1, 0x1908, 0x1401, rgba);
            return Color.FromArgb(rgba[0], rgba[1], rgba[2]);
        });
    }

    /// <summary>Loads a volume as File > Open hands it on.</summary>
    public void Load(string path)
    {
        Run(() => Logic.loadTextureFile(path));
    }

    /// <summary>
    /// Gives the transfer modifier back its starting function (transparent black to opaque black),
    /// as the program starts with it, and reloads it.
    /// </summary>
    public void ResetFunction()
    {
        Run(() =>
        {
            FieldInfo picker = typeof(TransferModifier).GetField("transp", BindingFlags.NonPublic | BindingFlags.Instance);
            picker.SetValue(Transfer, Activator.CreateInstance(picker.FieldType, true));
            Transfer.OnTransferChanged();
        });
    }

    /// <summary>The alpha of each entry of the transfer function sampled at the given length.</summary>
    public float[] Alphas(int length)
    {
        float[] rgba = Run(() => Transfer.generateRGBATransferFunction(length, TransferModifier.InterpolateMode.Linear));
        return Enumerable.Range(0, length).Select(i => rgba[4 * i + 3]).ToArray();
    }

    /// <summary>A ball with a denser core, centred in a 16 x 16 x 12 volume.</summary>
    public static readonly string Ball = Volume(16, 16, 12, (x, y, z) =>
    {
        double d = Math.Sqrt(Math.Pow((x - 7.5) / 8, 2) + Math.Pow((y - 7.5) / 8, 2) + Math.Pow((z - 5.5) / 6, 2));
        return d > 0.8 ? 0 : d < 0.35 ? 3000 : 1000;
    });

    /// <summary>Writes a .dat volume: three UInt16 sizes, then x-fastest UInt16 voxels from value(x, y, z).</summary>
    public static string Volume(int nx, int ny, int nz, Func<int, int, int, int> value)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write((ushort)nx); w.Write((ushort)ny); w.Write((ushort)nz);
            for (int z = 0; z < nz; z++)
                for (int y = 0; y < ny; y++)
                    for (int x = 0; x < nx; x++)
                        w.Write((ushort)value(x, y, z));
        }
        return path;
    }
}
