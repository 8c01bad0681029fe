/*
 * Loads maps through the main form and through the MAP loader directly, checking the world built,
 * the tree and properties shown, and the errors reported for malformed input. A good load is
 * followed by a bad one to show that a failed load leaves the shown world and tree in place.
 */
using System.Collections;
using System.Windows.Forms;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Worldspawn carries a message key and a 64-unit cube from the origin, func_wall a smaller
    /// box; the leading // line must be accepted for the load to succeed.
    /// </summary>
    const string sMap = "// two entities\n{\n\"classname\" \"worldspawn\"\n\"message\" \"test\"\n" + "{BOX}" + "}\n{\n\"classname\" \"func_wall\"\n{WALL}}\n";

    static string Map()
    {
        return sMap.Replace("{BOX}", H.Box(0, 0, 0, 64, 64, 64, "CRATE")).Replace("{WALL}", H.Box(128, 0, 0, 160, 32, 32, "CLIP"));
    }

    [Fact]
    public unsafe void OpensAMapIntoTheTreeAndProperties()
    {
        CMainForm Form = H.Start();
        string sFile = H.Temp("a.map", Map());

        H.Load(Form, sFile);

        CWorld World = H.Get<CWorld>(H.Get<CEngine>(Form, "Engine"), "World");
        Assert.Equal(2, World.GetEntities().Count);
        Assert.Equal(2, World.GetBrushCount());

        TreeView Tree = H.Get<TreeView>(Form, "treWorld");
        Assert.Equal("worldspawn", Tree.Nodes[0].Text);
        Assert.Equal("func_wall", Tree.Nodes[1].Text);
        Assert.Equal("brush 0", Tree.Nodes[0].Nodes[0].Text);
        Assert.Equal("face 0", Tree.Nodes[0].Nodes[0].Nodes[0].Text);

        CBrush Cube = (CBrush)((CEntity)World.GetEntities()[0]).GetBrushes()[0];
        Assert.Equal(6, Cube.GetFaces().Count);

        foreach (CFace Face in Cube.GetFaces())
        {
            Assert.Equal(4, Face.GetVertexCount());

            for (int I = 0; I < 4; I++)
            {
                Vertex3f V = Face.GetVertices()[I];
                // V.X * (V.X - 64) is zero only for 0 or 64, so each vertex must be a cube corner;
                // X = 32 would give -1024 and fail.
                Assert.True(System.Math.Abs(V.X * (V.X - 64)) < 0.1f && System.Math.Abs(V.Y * (V.Y - 64)) < 0.1f && System.Math.Abs(V.Z * (V.Z - 64)) < 0.1f, V.X + " " + V.Y + " " + V.Z);
            }
        }

        Tree.SelectedNode = Tree.Nodes[0];
        ListView Properties = H.Get<ListView>(Form, "lstProperties");
        // The two rows are worldspawn's keys, with message second.
        Assert.Equal(2, Properties.Items.Count);
        Assert.Equal("message", Properties.Items[1].Text);
        Assert.Equal("test", Properties.Items[1].SubItems[1].Text);

        Assert.Equal(sFile, H.Get<MenuItem>(Form, "cmdRecentFiles").MenuItems[0].Text);

        // A bad map is reported and the world shown stays.
        H.Load(Form, H.Temp("bad.map", "x\n"));
        Assert.Same(World, H.Get<CWorld>(H.Get<CEngine>(Form, "Engine"), "World"));
        Assert.Equal(2, Tree.Nodes.Count);

        H.Call(Form, "Exit");
    }

    /// <summary>
    /// The cases are text after the last entity, a face with two points, a key with no value and a
    /// brush left open at the end of the file, each reported by line; an empty file fails with no
    /// message checked, and a missing file's message follows a colon.
    /// </summary>
    [Theory]
    [InlineData("{\n\"classname\" \"worldspawn\"\n}\nx\n", " on line 4.")]
    [InlineData("// c\n{\n\"classname\" \"worldspawn\"\n{\n( 0 0 0 ) ( 0 64 0 ) CRATE [ 1 0 0 0 ] [ 0 -1 0 0 ] 0 1 1\n}\n}\n", " on line 5.")]
    [InlineData("{\n\"classname\" \"worldspawn\"\n\"wad\"\n}\n", " on line 3.")]
    [InlineData("{\n\"classname\" \"worldspawn\"\n{\n", " on line 3.")]
    [InlineData("", null)]
    [InlineData(null, ": ")]
    public void RejectsABadMap(string sText, string sError)
    {
        CConfig Config = new CConfig();
        CRichTextBox Console = new CRichTextBox();
        CWorld World = new CWorld(Config);
        // A null text makes the test use a path under /nonexistent instead of writing a file.
        string sFile = sText == null ? "/nonexistent/x.map" : H.Temp("e.map", sText);

        Assert.False(new CMAPLoader(Config, Console).LoadMAPFile(sFile, World, new CTextureManager(Config, Console)));

        if (sError != null)
            Assert.Contains("Error loading " + sFile + sError, Console.Text);
    }
}
