/*
 * xUnit tests for reading and scaling .dat volumes, for the slicing rules of Renderlogic and for
 * the transfer modifier's starting function and argument checks. The two classes in the "viewer"
 * collection get a running Viewer in their constructors and call into the program on its UI thread
 * through Run.
 */
using System;
using System.IO;
using System.Linq;
using Taltalia;
using Xunit;

public class Dat3dTextureTests
{
    [Fact]
    public void ReadsXFastestVoxels_AndScalesThemFromSmallestToLargest()
    {
        // Voxels in x-fastest order are 100, 200, 300, 110, 210, 310, so the smallest is 100 and
        // the range is 210, which gives 0, 100/210, 200/210, 10/210, 110/210 and 1.
        Dat3dTexture volume = new Dat3dTexture(Viewer.Volume(3, 2, 1, (x, y, z) => 100 + 100 * x + 10 * y));
        Assert.Equal(new[] { 3, 2, 1 }, new[] { volume.X, volume.Y, volume.Z });
        double[] expected = { 0, 100.0 / 210, 200.0 / 210, 10.0 / 210, 110.0 / 210, 1 };
        Assert.Equal(expected.Select(f => Math.Round(f, 5)), volume.getTexture().Select(f => Math.Round((double)f, 5)));
    }

    [Fact]
    public void RejectsAFlatVolume_AndATruncatedFile()
    {
        // Every voxel is 9, so there is no range to scale by.
        Assert.Throws<ArgumentException>(() => new Dat3dTexture(Viewer.Volume(2, 2, 2, (x, y, z) => 9)));
        string truncated = Viewer.Volume(2, 2, 2, (x, y, z) => x + y + z);
        // Keeps the 6 header bytes and 7 of the 8 two-byte voxels.
        File.WriteAllBytes(truncated, File.ReadAllBytes(truncated).Take(6 + 2 * 7).ToArray());
        Assert.Throws<EndOfStreamException>(() => new Dat3dTexture(truncated));
    }
}

/// <summary>
/// xUnit does not run classes of one collection in parallel, so these tests take turns on the
/// shared viewer.
/// </summary>
[Collection("viewer")]
public class RenderlogicRuleTests
{
    private readonly Viewer v;

    public RenderlogicRuleTests(Viewer viewer)
    {
        v = viewer;
    }

    [Fact]
    public void SlicingRangeIsTheLastSliceOfTheAxis_AndThePositionKeepsItsShareAcrossAxes()
    {
        // Padded to 8 x 16 x 4, so the filled share of the texture differs between the axes. Each
        // step runs at once on the UI thread, so that no repaint moves the slice in between.
        v.Load(Viewer.Volume(6, 10, 3, (x, y, z) => x + y + z));
        float[] slicing = v.Run(() =>
        {
            v.Logic.switchView(0);
            v.Logic.setSlicingPosition(0.4f);
            float[] x = { v.Logic.getSlicingRange(), v.Logic.getSlicingPosition(), Viewer.Get<float>(v.Logic, "slicingPos") };
            v.Logic.switchView(1);
            return x.Concat(new[] { v.Logic.getSlicingRange(), v.Logic.getSlicingPosition(), Viewer.Get<float>(v.Logic, "slicingPos") }).ToArray();
        });
        // The range is the last slice index, 5 of 6 and 9 of 10. The stored position is scaled by
        // the filled share, 6/8 and then 10/16.
        Assert.Equal(new[] { 5, 0.4f, 0.4f * 6 / 8, 9, 0.4f, 0.4f * 10 / 16 }, slicing.Select(f => (float)Math.Round(f, 5)));
        v.Run(() => v.Logic.switchView(3));
    }
}

[Collection("viewer")]
public class TransferFunctionRuleTests
{
    private readonly Viewer v;

    public TransferFunctionRuleTests(Viewer viewer)
    {
        v = viewer;
        // xUnit builds a new instance for each test, so every test starts from the starting
        // function.
        v.ResetFunction();
    }

    [Fact]
    public void TheStartingFunctionRampsFromTransparentToOpaqueBlack()
    {
        float[] rgba = v.Run(() => v.Transfer.generateRGBATransferFunction(5, TransferModifier.InterpolateMode.Linear));
        Assert.Equal(new[] { 0, 63, 127, 191, 255 }, v.Alphas(5).Select(a => (int)Math.Round(a * 255)));
        // Every channel except alpha is zero, so the ramp is black.
        Assert.All(rgba.Where((c, i) => i % 4 != 3), c => Assert.Equal(0f, c));
    }

    [Fact]
    public void RejectsFewerThanTwoEntries_AndAModeOtherThanLinear()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => v.Transfer.generateRGBATransferFunction(1, TransferModifier.InterpolateMode.Linear));
        // Casting 1 to the enum gives a mode other than Linear.
        Assert.Throws<ArgumentException>(() => v.Transfer.generateRGBATransferFunction(2, (TransferModifier.InterpolateMode)1));
    }
}
