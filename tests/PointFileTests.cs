/*
 * Loads .pts files into the engine's point file and unloads them through the menu, then checks the
 * loader's errors on bad input.
 */
using System.Windows.Forms;
using Xunit;

public class PointFileTests
{
    [Fact]
    public unsafe void LoadsAndUnloadsALeakTrail()
    {
        CMainForm Form = H.Start();
        CEngine Engine = H.Get<CEngine>(Form, "Engine");

        // Three points are expected: the blank line is skipped and 6e1 reads as 60.
        H.Call(Form, "LoadPointFile", H.Temp("a.pts", "0 0 0\n1.5 -2 3\n\n4 5 6e1\n"));

        CPointFile PointFile = H.Get<CPointFile>(Engine, "PointFile");
        Assert.Equal(3, H.Get<int>(PointFile, "iNumPoints"));
        Vertex3f* Vertices = PointFile.GetVertices();
        Assert.True(Vertices[1].X == 1.5f && Vertices[1].Y == -2 && Vertices[1].Z == 3 && Vertices[2].Z == 60);
        Assert.True(H.Get<MenuItem>(Form, "cmdUnloadPointFile").Enabled);

        // Unloading clears the engine's point file and disables the item again.
        H.Get<MenuItem>(Form, "cmdUnloadPointFile").PerformClick();

        Assert.Null(H.Get<CPointFile>(Engine, "PointFile"));
        Assert.False(H.Get<MenuItem>(Form, "cmdUnloadPointFile").Enabled);
        H.Call(Form, "Exit");
    }

    /// <summary>
    /// A two-number line is reported by its line, a file of blank lines as having no points, and a
    /// missing file after a colon; in each case the ref stays null.
    /// </summary>
    [Theory]
    [InlineData("0 0 0\n1 2\n", " on line 2.")]
    [InlineData("\n", ": no points.")]
    [InlineData(null, ": ")]
    public void RejectsABadPointFile(string sText, string sError)
    {
        CConfig Config = new CConfig();
        CRichTextBox Console = new CRichTextBox();
        CPointFile PointFile = null;
        string sFile = sText == null ? "/nonexistent/a.pts" : H.Temp("e.pts", sText);

        Assert.False(new CPTSLoader(Config, Console).LoadPTSFile(sFile, ref PointFile));
        Assert.Null(PointFile);
        Assert.Contains("Error loading " + sFile + sError, Console.Text);
    }
}
