/*
 * Connects the window to the engine and the loaders. Opening a MAP, from the dialog or from the
 * recent-file menu, goes through LoadWorld. A good load hands the new world to the engine,
 * rebuilds the entity/brush/face tree and moves the file to the top of the recent list. The View
 * menu handlers write settings into the shared Config object and keep the menu check marks in step
 * with it; texture-filter changes also tell the engine. Mouse and keyboard input on the 3D picture
 * box is passed straight to the engine. Every close request is routed through Exit, which shuts
 * the engine down before the form closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

partial class CMainForm : Form
{
    /// <summary>
    /// Set only by Exit. Until it is set, CMainForm_Closeing cancels any close and calls Exit
    /// instead, so the engine is always shut down before the form goes away.
    /// </summary>
    bool bCloseing;
    string sStartupMAP;
    /// <summary>
    /// File paths, most recent first. AddRecentFile matches paths case-insensitively, and
    /// UpdateRecentFiles trims the list to Config.iRecentMAPCount entries.
    /// </summary>
    ArrayList RecentFiles;

    CEngine Engine;

    /// <summary>
    /// One loader is reused for every file; it resets its own line counter at the start of each
    /// load.
    /// </summary>
    CMAPLoader MAPLoader;
    CPTSLoader PTSLoader;

    CConfig Config;

    CAboutForm AboutForm;

    private MainMenu mnuMainMenu;
    private MenuItem cmdFile;
    private MenuItem cmdOpen;
    private MenuItem cmdFileSep1;
    private MenuItem cmdRecentFiles;
    private MenuItem cmdFileSep2;
    private MenuItem cmdExit;
    private MenuItem cmdView;
    private MenuItem cmdTextured;
    private MenuItem cmdSolid;
    private MenuItem cmdWireFrame;
    private MenuItem cmdPoints;
    private MenuItem cmdViewSep1;
    private MenuItem cmdDrawSpecialTextures;
    private MenuItem cmdDrawSelection;
    private MenuItem cmdDrawPointFile;
    private MenuItem cmdViewSep2;
    private MenuItem cmdOutlineScene;
    private MenuItem cmdLightScene;
    private MenuItem cmdViewSep3;
    private MenuItem cmdFog;
    private MenuItem cmdViewSep4;
    private MenuItem cmdTextureFilter;
    private MenuItem cmdNonMipmapped;
    private MenuItem cmdMipmapped;
    private MenuItem cmdNearest;
    private MenuItem cmdLinear;
    private MenuItem cmdMipNearest;
    private MenuItem cmdMipLinear;
    private MenuItem cmdMipBilinear;
    private MenuItem cmdMipTrilinear;
    private MenuItem cmdMipIsotropic;
    private MenuItem cmdMipAnisotropic;
    private MenuItem cmdPointFile;
    private MenuItem cmdLoadPointFile;
    private MenuItem cmdUnloadPointFile;
    private MenuItem cmdHelp;
    private MenuItem cmdAbout;
    private OpenFileDialog dlgOpenMAPFile;
    private OpenFileDialog dlgOpenPTSFile;
    private StatusBar barStatusMain;
    private Panel pnlSide;
    private Panel pnlMain;
    private Panel pnlBottom;
    private TreeView treWorld;
    private Splitter splProperties;
    private ListView lstProperties;
    private Splitter splTree;
    private PictureBox pic3D;
    private Splitter splConsole;
    private CRichTextBox txtConsole;

    /// <summary>
    /// Loads a MAP into a new world and hands it to the engine; on failure the world already shown
    /// stays. The first world loaded starts the render loop, which then runs until Exit.
    /// </summary>
    private void LoadWorld(string sFile)
    {
        // A fresh world and texture manager are built for each attempt, so a failed parse never
        // touches the pair the engine is showing.
        CWorld World = new CWorld(Config);
        CTextureManager TextureManager = new CTextureManager(Config, txtConsole);

        // On failure the loader has already printed its own error. It also fails when the file
        // yields no entities.
        if (!MAPLoader.LoadMAPFile(sFile, World, TextureManager))
            return;

        // Finishes the console line that the loader started with "Loading ..." and left without a
        // newline.
        txtConsole.Print(" done.\n", Color.Green);

        // These derived values are computed once, after parsing has added every entity and before
        // the engine receives the world.
        World.UpdateBrushCount();
        World.UpdateBoundingBoxes();
        World.UpdateColors();

        Engine.SetWorld(World, TextureManager);

        // Tree nodes refer to the same entity, brush and face objects the engine now draws, so
        // selecting a node can highlight the object in the 3D view.
        BuildTree(World);
        // The file is added before the list is trimmed, so the newly opened file is never the
        // entry that gets dropped.
        AddRecentFile(sFile);
        UpdateRecentFiles();

        barStatusMain.Text = sFile;

        // Kept last, so the world, tree, recent-file menu and status text are all in place before
        // the render loop is entered.
        Engine.EnterRenderLoop();
    }

    /// <summary>
    /// Stops the render loop, releases GL and closes the form, which ends the program.
    /// </summary>
    private void Exit()
    {
        // The loop is stopped before Destroy, so the engine is no longer drawing when it is torn
        // down.
        Engine.ExitRenderLoop();
        Engine.Destroy();

        // Set before Close, so the Closing handler lets this close go through instead of calling
        // Exit a second time.
        bCloseing = true;
        Close();
    }

    private void LoadPointFile(string sFileName)
    {
        // Stays null unless LoadPTSFile succeeds.
        CPointFile PointFile = null;

        txtConsole.Focus();

        // On failure the engine keeps any point file it already had, and the unload item keeps its
        // current state.
        if (PTSLoader.LoadPTSFile(sFileName, ref PointFile))
        {
            Engine.SetPointFile(PointFile);
            cmdUnloadPointFile.Enabled = true;
        }
    }

    private void UnloadPointFile()
    {
        // Passing null clears the engine's point file, and the unload item is disabled because
        // nothing is left to unload.
        Engine.SetPointFile(null);
        cmdUnloadPointFile.Enabled = false;
    }

    private void BuildTree(CWorld World)
    {
        // BeginUpdate and EndUpdate hold off repainting while the whole tree is cleared and
        // rebuilt.
        treWorld.BeginUpdate();

        // Selection and properties are cleared first, so nothing from the previous world's
        // entities stays on screen.
        treWorld.SelectedNode = null;
        treWorld.Nodes.Clear();
        lstProperties.Items.Clear();

        int i, j;
        String sNodeName;

        for (i = 0; i < World.GetEntities().Count; i++)
        {
            CEntity Entity = (CEntity)World.GetEntities()[i];
            sNodeName = Entity.GetName();

            CWorldObjectTreeNode EntityNode = new CEntityTreeNode(sNodeName, Entity);

            for (j = 0; j < Entity.GetBrushes().Count; j++)
            {
                CBrush Brush = (CBrush)Entity.GetBrushes()[j];
                // Brush and face names are indices within their parent, so every entity's first
                // brush is named "brush 0".
                sNodeName = "brush " + j.ToString();
                CWorldObjectTreeNode BrushNode = new CBrushTreeNode(sNodeName, Brush);

                for (int k = 0; k < Brush.GetFaces().Count; k++)
                {
                    CFace Face = (CFace)Brush.GetFaces()[k];
                    sNodeName = "face " + k.ToString();
                    CWorldObjectTreeNode FaceNode = new CFaceTreeNode(sNodeName, Face);

                    BrushNode.Nodes.Add(FaceNode);
                }

                EntityNode.Nodes.Add(BrushNode);
            }

            treWorld.Nodes.Add(EntityNode);
        }

        treWorld.EndUpdate();
    }

    /// <summary>
    /// Matches case-insensitively. For example, with [B, A, C], adding "a" finds index 1, removes
    /// that entry and inserts "a" at the front, giving [a, B, C] with the new casing. A match at
    /// index 0 changes nothing and keeps the stored casing. A path not found is inserted at the
    /// front; the list is trimmed later by UpdateRecentFiles.
    /// </summary>
    private void AddRecentFile(String sFile)
    {
        int i;

        for (i = 0; i < RecentFiles.Count; i++)
        {
            if (((String)RecentFiles[i]).ToLower().Equals(sFile.ToLower()))
            {
                break;
            }
        }

        if (i < RecentFiles.Count)
        {
            if (i != 0)
            {
                RecentFiles.RemoveAt(i);
                RecentFiles.Insert(0, sFile);
            }
        }
        else
        {
            RecentFiles.Insert(0, sFile);
        }
    }

    private void UpdateRecentFiles()
    {
        cmdRecentFiles.MenuItems.Clear();

        // The guard is needed because a do-while runs its body at least once.
        if (RecentFiles.Count > Config.iRecentMAPCount)
        {
            do
            {
                // Removes from the end, the oldest entries. With the default limit of 8, a ninth
                // entry is dropped.
                RecentFiles.RemoveAt(RecentFiles.Count - 1);
            }
            while (RecentFiles.Count > Config.iRecentMAPCount);
        }

        for (int i = 0; i < RecentFiles.Count; i++)
        {
            MenuItem mnuRecentFile = new MenuItem((String)RecentFiles[i]);
            // Each item's text is the full path, which cmdRecentFile_Click passes back to
            // LoadWorld.
            mnuRecentFile.Click += new EventHandler(this.cmdRecentFile_Click);
            cmdRecentFiles.MenuItems.Add(mnuRecentFile);
        }

        // The submenu and its separator are hidden together whenever the list is empty.
        bool bVisible = RecentFiles.Count != 0;
        cmdRecentFiles.Visible = bVisible;
        cmdFileSep2.Visible = bVisible;
    }

    private void CMainForm_Closeing(object sender, CancelEventArgs e)
    {
        if (!bCloseing)
        {
            // Any close request that did not come from Exit, such as the window's close button, is
            // cancelled and redone through Exit.
            e.Cancel = true;
            Exit();
        }
    }

    private void pic3D_Resize(object sender, EventArgs e)
    {
        // Uses the client size, so the borders are left out of the viewport.
        Engine.Resize(pic3D.ClientSize.Width, pic3D.ClientSize.Height);
    }

    private void pic3D_Paint(object sender, PaintEventArgs e)
    {
        Engine.Paint();
    }

    private void pic3D_MouseMove(object sender, MouseEventArgs e)
    {
        Engine.SetMousePosition(e.X, e.Y);
    }

    private void pic3D_MouseDown(object sender, MouseEventArgs e)
    {
        // Only the left button is passed to the engine; other buttons just take focus.
        if (e.Button == MouseButtons.Left)
        {
            Engine.SetMousePressed(true);
        }

        // Focus on the picture box sends the following key events to the pic3D key handlers.
        pic3D.Focus();
    }

    private void pic3D_MouseUp(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            Engine.SetMousePressed(false);
        }
    }

    private void pic3D_KeyDown(object sender, KeyEventArgs e)
    {
        Engine.SetKeyPressed(e.KeyCode, true);
    }

    private void pic3D_KeyUp(object sender, KeyEventArgs e)
    {
        Engine.SetKeyPressed(e.KeyCode, false);
    }

    /// <summary>
    /// Highlights the selected object in the engine. Only entity nodes fill the property list with
    /// their key/value pairs; brush and face nodes leave it empty.
    /// </summary>
    private void treWorld_AfterSelect(object sender, TreeViewEventArgs e)
    {
        lstProperties.BeginUpdate();

        lstProperties.Items.Clear();

        if (treWorld.SelectedNode == null)
        {
            Engine.SetHighlightObject(null);
        }
        else
        {
            ListViewItem lstItem;
            ArrayList ArgVals;

            // The cast holds because BuildTree adds only CWorldObjectTreeNode instances to this
            // tree.
            CWorldObjectTreeNode TreeItem = (CWorldObjectTreeNode)this.treWorld.SelectedNode;
            CWorldObject WorldObject = (CWorldObject)TreeItem.Selected();

            Engine.SetHighlightObject(WorldObject);

            // This binds to the node class's own GetType, which returns the type tag as an int;
            // that is why the case labels cast the enum to int.
            switch (TreeItem.GetType())
            {
                case (int)EWorldObjectType.ENTITY:
                    ArgVals = ((CEntity)WorldObject).GetArgVals();

                    for (int i = 0; i < ArgVals.Count; i++)
                    {
                        CArgVal ArgVal = (CArgVal)ArgVals[i];
                        lstItem = new ListViewItem();

                        lstItem.Text = ArgVal.GetArg();
                        lstItem.SubItems.Add(ArgVal.GetVal());

                        lstProperties.Items.Add(lstItem);
                    }

                    break;
            }
        }

        lstProperties.EndUpdate();
    }

    private void lstProperties_Resize(object sender, EventArgs e)
    {
        // Each of the two columns gets half the client width by integer division; a width of 301
        // gives 150 to each.
        lstProperties.Columns[0].Width = lstProperties.ClientSize.Width / 2;
        lstProperties.Columns[1].Width = lstProperties.ClientSize.Width / 2;
    }

    private void cmdOpen_Click(object sender, EventArgs e)
    {
        if (dlgOpenMAPFile.ShowDialog() == DialogResult.OK)
        {
            LoadWorld(dlgOpenMAPFile.FileName);
        }
    }

    private void cmdRecentFile_Click(object sender, EventArgs e)
    {
        LoadWorld(((MenuItem)sender).Text);
    }

    private void cmdExit_Click(object sender, EventArgs e)
    {
        Exit();
    }

    /// <summary>
    /// Each of the four render-mode handlers sets the mode in Config and checks only its own item,
    /// so exactly one stays checked.
    /// </summary>
    private void cmdTextured_Click(object sender, EventArgs e)
    {
        Config.eRenderMode = RenderMode.Textured;
        cmdTextured.Checked = true;
        cmdSolid.Checked = false;
        cmdWireFrame.Checked = false;
        cmdPoints.Checked = false;
    }

    private void cmdSolid_Click(object sender, EventArgs e)
    {
        Config.eRenderMode = RenderMode.Solid;
        cmdTextured.Checked = false;
        cmdSolid.Checked = true;
        cmdWireFrame.Checked = false;
        cmdPoints.Checked = false;
    }

    private void cmdWireFrame_Click(object sender, EventArgs e)
    {
        Config.eRenderMode = RenderMode.WireFrame;
        cmdTextured.Checked = false;
        cmdSolid.Checked = false;
        cmdWireFrame.Checked = true;
        cmdPoints.Checked = false;
    }

    private void cmdPoints_Click(object sender, EventArgs e)
    {
        Config.eRenderMode = RenderMode.Points;
        cmdTextured.Checked = false;
        cmdSolid.Checked = false;
        cmdWireFrame.Checked = false;
        cmdPoints.Checked = true;
    }

    /// <summary>
    /// The toggle handlers flip a Config flag and copy the new value into the item's check mark, so
    /// the menu cannot drift from the setting.
    /// </summary>
    private void cmdDrawSpecialTextures_Click(object sender, EventArgs e)
    {
        Config.bDrawSpecialTextures = !Config.bDrawSpecialTextures;
        cmdDrawSpecialTextures.Checked = Config.bDrawSpecialTextures;
    }

    private void cmdDrawSelection_Click(object sender, EventArgs e)
    {
        Config.bDrawSelection = !Config.bDrawSelection;
        cmdDrawSelection.Checked = Config.bDrawSelection;
    }

    private void cmdDrawPointFile_Click(object sender, EventArgs e)
    {
        Config.bDrawPointFile = !Config.bDrawPointFile;
        cmdDrawPointFile.Checked = Config.bDrawPointFile;
    }

    private void cmdOutlineScene_Click(object sender, EventArgs e)
    {
        Config.bOutlineScene = !Config.bOutlineScene;
        cmdOutlineScene.Checked = Config.bOutlineScene;
    }

    private void cmdLightScene_Click(object sender, EventArgs e)
    {
        Config.bLightScene = !Config.bLightScene;
        cmdLightScene.Checked = Config.bLightScene;
    }

    private void cmdFog_Click(object sender, EventArgs e)
    {
        Config.bFog = !Config.bFog;
        cmdFog.Checked = Config.bFog;
    }

    /// <summary>
    /// Each filter handler checks only its own item and calls UpdateTextureFilter after Config has
    /// changed, so the engine sees the new value.
    /// </summary>
    private void cmdNearest_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.Nearest;
        cmdNearest.Checked = true;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdLinear_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.Linear;
        cmdNearest.Checked = false;
        cmdLinear.Checked = true;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdMipNearest_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.MipNearest;
        cmdNearest.Checked = false;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = true;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdMipLinear_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.MipLinear;
        cmdNearest.Checked = false;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = true;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdMipBilinear_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.MipBilinear;
        cmdNearest.Checked = false;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = true;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdMipTrilinear_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.MipTrilinear;
        cmdNearest.Checked = false;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = true;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdMipIsotropic_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.MipIsotropic;
        cmdNearest.Checked = false;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = true;
        cmdMipAnisotropic.Checked = false;

        Engine.UpdateTextureFilter();
    }

    private void cmdMipAnisotropic_Click(object sender, EventArgs e)
    {
        Config.eTextureFilter = TextureFilter.MipAnisotropic;
        cmdNearest.Checked = false;
        cmdLinear.Checked = false;
        cmdMipNearest.Checked = false;
        cmdMipLinear.Checked = false;
        cmdMipBilinear.Checked = false;
        cmdMipTrilinear.Checked = false;
        cmdMipIsotropic.Checked = false;
        cmdMipAnisotropic.Checked = true;

        Engine.UpdateTextureFilter();
    }

    private void cmdLoadPointFile_Click(object sender, EventArgs e)
    {
        if (dlgOpenPTSFile.ShowDialog() == DialogResult.OK)
        {
            LoadPointFile(dlgOpenPTSFile.FileName);
        }
    }

    private void cmdUnloadPointFile_Click(object sender, EventArgs e)
    {
        UnloadPointFile();
    }

    private void cmdAbout_Click(object sender, EventArgs e)
    {
        AboutForm.ShowDialog();

        // Under Mono a dialog that ends by hiding leaves this form disabled.
        Enabled = true;
    }
}
