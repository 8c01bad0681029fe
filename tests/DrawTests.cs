/*
 * Drives the loaded viewer's drawing, camera input and culling through the form's own handlers and
 * the engine's steps, reached by reflection through H. Each test opens a fresh form on the same
 * two-box map and ends with Exit.
 */
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class DrawTests
{
    /// <summary>
    /// The map holds one worldspawn with two 64-unit boxes centred on the X axis: brush 0, textured
    /// A, spans X 256 to 320, and brush 1, textured CLIP, spans X -320 to -256, so one lies ahead
    /// along +X and the other behind.
    /// </summary>
    static CMainForm Open(out CEngine Engine)
    {
        CMainForm Form = H.Start();
        H.Load(Form, H.Temp("d.map", "{\n\"classname\" \"worldspawn\"\n" + H.Box(256, -32, -32, 320, 32, 32, "A") + H.Box(-320, -32, -32, -256, 32, 32, "CLIP") + "}\n"));
        Engine = H.Get<CEngine>(Form, "Engine");
        return Form;
    }

    [Fact]
    public void DrawsEachRenderModeWithTheToggles()
    {
        CEngine Engine;
        CMainForm Form = Open(out Engine);
        TreeView Tree = H.Get<TreeView>(Form, "treWorld");
        // Selects worldspawn's second brush node, the CLIP box, so the selection has something to
        // draw.
        Tree.SelectedNode = Tree.Nodes[0].Nodes[1];

        // Each toggle is clicked once; only fog's resulting state is checked afterwards.
        foreach (string sToggle in new string[] { "cmdDrawSpecialTextures", "cmdOutlineScene", "cmdLightScene", "cmdFog" })
            H.Get<MenuItem>(Form, sToggle).PerformClick();

        Assert.True(H.Get<CConfig>(Form, "Config").bFog);

        foreach (string sMode in new string[] { "cmdTextured", "cmdSolid", "cmdWireFrame", "cmdPoints" })
        {
            H.Get<MenuItem>(Form, sMode).PerformClick();
            Assert.True(H.Get<MenuItem>(Form, sMode).Checked);
            Engine.Paint();
        }

        Assert.Equal(RenderMode.Points, H.Get<CConfig>(Form, "Config").eRenderMode);
        // Textured losing its check after the later clicks shows that the mode items exclude one
        // another.
        Assert.False(H.Get<MenuItem>(Form, "cmdTextured").Checked);
        H.Call(Form, "Exit");
    }

    [Fact]
    public void KeysMoveAndADragTurnsTheCamera()
    {
        CEngine Engine;
        CMainForm Form = Open(out Engine);
        PictureBox View = H.Get<PictureBox>(Form, "pic3D");
        CCamera Camera = H.Get<CCamera>(Engine, "Camera");

        H.Call(Form, "pic3D_KeyDown", View, new KeyEventArgs(Keys.W));
        // The pause lets time pass before MoveCamera. W is expected to carry the camera more than
        // 10 units along +X with Y and Z left at zero, and A then along +Y with X unchanged.
        Thread.Sleep(60);
        H.Call(Engine, "MoveCamera");
        H.Call(Form, "pic3D_KeyUp", View, new KeyEventArgs(Keys.W));
        Vertex3f vForward = H.Get<Vertex3f>(Camera, "vPosition");
        Assert.True(vForward.X > 10 && System.Math.Abs(vForward.Y) < 0.01f && System.Math.Abs(vForward.Z) < 0.01f);

        H.Call(Form, "pic3D_KeyDown", View, new KeyEventArgs(Keys.A));
        Thread.Sleep(60);
        H.Call(Engine, "MoveCamera");
        H.Call(Form, "pic3D_KeyUp", View, new KeyEventArgs(Keys.A));
        Vertex3f vLeft = H.Get<Vertex3f>(Camera, "vPosition");
        Assert.True(vLeft.Y > 10 && vLeft.X == vForward.X);

        // A buttonless move to 100,100 followed by MoveCamera sets the starting point, so the left
        // drag to 140,80 counts as 40 right and 20 up: the look point's Y drops and its Z rises.
        H.Call(Form, "pic3D_MouseMove", View, new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
        H.Call(Engine, "MoveCamera");
        H.Call(Form, "pic3D_MouseDown", View, new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
        H.Call(Form, "pic3D_MouseMove", View, new MouseEventArgs(MouseButtons.Left, 0, 140, 80, 0));
        H.Call(Engine, "MoveCamera");
        Vertex3f vLookAt = H.Get<Vertex3f>(Camera, "vLookAt");
        Assert.True(vLookAt.Y < vLeft.Y && vLookAt.Z > vLeft.Z);
        H.Call(Form, "Exit");
    }

    [Fact]
    public unsafe void CullsTheBrushBehindTheCamera()
    {
        CEngine Engine;
        CMainForm Form = Open(out Engine);
        CEntity World = (CEntity)H.Get<CWorld>(Engine, "World").GetEntities()[0];

        // The frame's steps run by hand only as far as culling, with the GL context current
        // throughout, so the result is read with nothing drawn.
        H.Call(Engine, "MakeCurrent");
        H.Call(Engine, "StartScene");
        H.Call(Engine, "SetCamera");
        H.Call(Engine, "CullScene");
        H.Call(Engine, "MakeNotCurrent");

        // Frustum is a pointer field, so it is read through H.Address; of the two brushes only the
        // one at negative X is culled.
        Assert.Equal(1, ((CFrustum*)H.Address(Engine, "Frustum"))->iBrushesCulled);
        Assert.False(H.Get<bool>(World.GetBrushes()[0], "bCulled"));
        Assert.True(H.Get<bool>(World.GetBrushes()[1], "bCulled"));
        H.Call(Form, "Exit");
    }
}
