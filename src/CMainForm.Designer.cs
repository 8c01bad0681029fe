using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class CMainForm
{
    /// <summary>
    /// Shows the main window, opens the MAP given as the first argument once it is up, and runs
    /// until Exit.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();

        CMainForm MainForm = new CMainForm(args.Length > 0 ? args[0] : null);
        MainForm.Show();

        if (MainForm.sStartupMAP != null)
            MainForm.LoadWorld(MainForm.sStartupMAP);

        // Exit from the render loop that the MAP started has closed the form already.
        if (!MainForm.IsDisposed)
            Application.Run(MainForm);
    }

    public CMainForm(string sStartupMAP)
    {
        this.sStartupMAP = sStartupMAP;
        RecentFiles = new ArrayList();
        Config = new CConfig();

        InitializeComponent();

        MAPLoader = new CMAPLoader(Config, txtConsole);
        PTSLoader = new CPTSLoader(Config, txtConsole);
        AboutForm = new CAboutForm();
        Engine = new CEngine(Config, pic3D, txtConsole);

        // The view's size reaches the engine from now on, starting with its current one.
        pic3D.Resize += new EventHandler(pic3D_Resize);
        Engine.Resize(pic3D.ClientSize.Width, pic3D.ClientSize.Height);

        UpdateRecentFiles();
    }

    private void InitializeComponent()
    {
        cmdOpen = new MenuItem("&Open...", new EventHandler(cmdOpen_Click));
        cmdFileSep1 = new MenuItem("-");
        cmdRecentFiles = new MenuItem("&Recent Files");
        cmdFileSep2 = new MenuItem("-");
        cmdExit = new MenuItem("E&xit", new EventHandler(cmdExit_Click));
        cmdFile = new MenuItem("&File", new MenuItem[] { cmdOpen, cmdFileSep1, cmdRecentFiles, cmdFileSep2, cmdExit });

        cmdTextured = new MenuItem("&Textured", new EventHandler(cmdTextured_Click));
        cmdSolid = new MenuItem("&Solid", new EventHandler(cmdSolid_Click));
        cmdWireFrame = new MenuItem("&Wireframe", new EventHandler(cmdWireFrame_Click));
        cmdPoints = new MenuItem("&Points", new EventHandler(cmdPoints_Click));
        cmdViewSep1 = new MenuItem("-");
        cmdDrawSpecialTextures = new MenuItem("Draw Special Te&xtures", new EventHandler(cmdDrawSpecialTextures_Click));
        cmdDrawSelection = new MenuItem("Draw S&election", new EventHandler(cmdDrawSelection_Click));
        cmdDrawPointFile = new MenuItem("Draw Point &File", new EventHandler(cmdDrawPointFile_Click));
        cmdViewSep2 = new MenuItem("-");
        cmdOutlineScene = new MenuItem("&Outline Scene", new EventHandler(cmdOutlineScene_Click));
        cmdLightScene = new MenuItem("&Light Scene", new EventHandler(cmdLightScene_Click));
        cmdViewSep3 = new MenuItem("-");
        cmdFog = new MenuItem("F&og", new EventHandler(cmdFog_Click));
        cmdViewSep4 = new MenuItem("-");
        cmdNearest = new MenuItem("&Nearest", new EventHandler(cmdNearest_Click));
        cmdLinear = new MenuItem("&Linear", new EventHandler(cmdLinear_Click));
        cmdNonMipmapped = new MenuItem("&Non-mipmapped", new MenuItem[] { cmdNearest, cmdLinear });
        cmdMipNearest = new MenuItem("Mip &Nearest", new EventHandler(cmdMipNearest_Click));
        cmdMipLinear = new MenuItem("Mip &Linear", new EventHandler(cmdMipLinear_Click));
        cmdMipBilinear = new MenuItem("Mip &Bilinear", new EventHandler(cmdMipBilinear_Click));
        cmdMipTrilinear = new MenuItem("Mip &Trilinear", new EventHandler(cmdMipTrilinear_Click));
        cmdMipIsotropic = new MenuItem("Mip &Isotropic", new EventHandler(cmdMipIsotropic_Click));
        cmdMipAnisotropic = new MenuItem("Mip &Anisotropic", new EventHandler(cmdMipAnisotropic_Click));
        cmdMipmapped = new MenuItem("&Mipmapped", new MenuItem[] { cmdMipNearest, cmdMipLinear, cmdMipBilinear, cmdMipTrilinear, cmdMipIsotropic, cmdMipAnisotropic });
        cmdTextureFilter = new MenuItem("Texture &Filter", new MenuItem[] { cmdNonMipmapped, cmdMipmapped });
        cmdView = new MenuItem("&View", new MenuItem[] { cmdTextured, cmdSolid, cmdWireFrame, cmdPoints, cmdViewSep1, cmdDrawSpecialTextures, cmdDrawSelection, cmdDrawPointFile, cmdViewSep2, cmdOutlineScene, cmdLightScene, cmdViewSep3, cmdFog, cmdViewSep4, cmdTextureFilter });

        cmdLoadPointFile = new MenuItem("&Load...", new EventHandler(cmdLoadPointFile_Click));
        cmdUnloadPointFile = new MenuItem("&Unload", new EventHandler(cmdUnloadPointFile_Click));
        cmdUnloadPointFile.Enabled = false;
        cmdPointFile = new MenuItem("&Point File", new MenuItem[] { cmdLoadPointFile, cmdUnloadPointFile });

        cmdAbout = new MenuItem("&About...", new EventHandler(cmdAbout_Click));
        cmdHelp = new MenuItem("&Help", new MenuItem[] { cmdAbout });

        mnuMainMenu = new MainMenu(new MenuItem[] { cmdFile, cmdView, cmdPointFile, cmdHelp });

        // Check marks start as the configuration's defaults.
        cmdTextured.Checked = Config.eRenderMode == RenderMode.Textured;
        cmdSolid.Checked = Config.eRenderMode == RenderMode.Solid;
        cmdWireFrame.Checked = Config.eRenderMode == RenderMode.WireFrame;
        cmdPoints.Checked = Config.eRenderMode == RenderMode.Points;
        cmdDrawSpecialTextures.Checked = Config.bDrawSpecialTextures;
        cmdDrawSelection.Checked = Config.bDrawSelection;
        cmdDrawPointFile.Checked = Config.bDrawPointFile;
        cmdOutlineScene.Checked = Config.bOutlineScene;
        cmdLightScene.Checked = Config.bLightScene;
        cmdFog.Checked = Config.bFog;
        cmdNearest.Checked = Config.eTextureFilter == TextureFilter.Nearest;
        cmdLinear.Checked = Config.eTextureFilter == TextureFilter.Linear;
        cmdMipNearest.Checked = Config.eTextureFilter == TextureFilter.MipNearest;
        cmdMipLinear.Checked = Config.eTextureFilter == TextureFilter.MipLinear;
        cmdMipBilinear.Checked = Config.eTextureFilter == TextureFilter.MipBilinear;
        cmdMipTrilinear.Checked = Config.eTextureFilter == TextureFilter.MipTrilinear;
        cmdMipIsotropic.Checked = Config.eTextureFilter == TextureFilter.MipIsotropic;
        cmdMipAnisotropic.Checked = Config.eTextureFilter == TextureFilter.MipAnisotropic;

        dlgOpenMAPFile = new OpenFileDialog();
        dlgOpenMAPFile.Filter = "MAP files (*.map)|*.map|All files (*.*)|*.*";
        dlgOpenMAPFile.Title = "Open MAP";
        dlgOpenPTSFile = new OpenFileDialog();
        dlgOpenPTSFile.Filter = "Point files (*.pts)|*.pts|All files (*.*)|*.*";
        dlgOpenPTSFile.Title = "Load Point File";

        barStatusMain = new StatusBar();
        pnlSide = new Panel();
        pnlMain = new Panel();
        pnlBottom = new Panel();
        treWorld = new TreeView();
        splProperties = new Splitter();
        lstProperties = new ListView();
        splTree = new Splitter();
        pic3D = new PictureBox();
        splConsole = new Splitter();
        txtConsole = new CRichTextBox();

        SuspendLayout();

        treWorld.Dock = DockStyle.Fill;
        treWorld.HideSelection = false;
        treWorld.AfterSelect += new TreeViewEventHandler(treWorld_AfterSelect);

        splProperties.Dock = DockStyle.Bottom;

        lstProperties.Dock = DockStyle.Bottom;
        lstProperties.Height = 160;
        lstProperties.View = View.Details;
        lstProperties.FullRowSelect = true;
        lstProperties.Columns.Add("Key", 100, HorizontalAlignment.Left);
        lstProperties.Columns.Add("Value", 100, HorizontalAlignment.Left);
        lstProperties.Resize += new EventHandler(lstProperties_Resize);

        pnlSide.Dock = DockStyle.Left;
        pnlSide.Width = 240;
        pnlSide.Controls.Add(treWorld);
        pnlSide.Controls.Add(splProperties);
        pnlSide.Controls.Add(lstProperties);

        splTree.Dock = DockStyle.Left;

        pic3D.Dock = DockStyle.Fill;
        pic3D.BackColor = Color.Black;
        pic3D.Paint += new PaintEventHandler(pic3D_Paint);
        pic3D.MouseMove += new MouseEventHandler(pic3D_MouseMove);
        pic3D.MouseDown += new MouseEventHandler(pic3D_MouseDown);
        pic3D.MouseUp += new MouseEventHandler(pic3D_MouseUp);
        pic3D.KeyDown += new KeyEventHandler(pic3D_KeyDown);
        pic3D.KeyUp += new KeyEventHandler(pic3D_KeyUp);

        splConsole.Dock = DockStyle.Bottom;

        txtConsole.Dock = DockStyle.Fill;
        txtConsole.ReadOnly = true;
        txtConsole.BackColor = Color.White;

        pnlBottom.Dock = DockStyle.Bottom;
        pnlBottom.Height = 120;
        pnlBottom.Controls.Add(txtConsole);

        pnlMain.Dock = DockStyle.Fill;
        pnlMain.Controls.Add(pic3D);
        pnlMain.Controls.Add(splConsole);
        pnlMain.Controls.Add(pnlBottom);

        ClientSize = new Size(960, 640);
        Menu = mnuMainMenu;
        Text = "MAP Viewer";
        Controls.Add(pnlMain);
        Controls.Add(splTree);
        Controls.Add(pnlSide);
        Controls.Add(barStatusMain);
        Closing += new CancelEventHandler(CMainForm_Closeing);

        ResumeLayout(false);
    }
}
