using System;
using System.Windows.Forms;

internal unsafe partial class CEngine
{
  /// <summary>
  /// Font lists need the context current; texture cleanup makes it current itself. Context deletion
  /// comes after releasing the DC.
  /// </summary>
  public void Destroy()
  {
    MakeCurrent();
    DestroyFont();
    MakeNotCurrent();
    DestroyTextures();
      
    Win32.ReleaseDC(hWND, hDC);
    Win32.wglDeleteContext(hGLRC);
  }

  /// <summary>
  /// One-off redraw without camera movement or culling, for use outside the render loop.
  /// </summary>
  public void Paint()
  {
    if (World == null)
      return;

    MakeCurrent();
    StartScene();
    SetCamera();
    DrawScene();
    Start2D();
    DrawInfo();
    End2D();
    EndScene();
    MakeNotCurrent();
  }

  public void DestroyTextures()
  {
    if (TextureManager == null)
      return;

    MakeCurrent();
    TextureManager.DestroyTextures();
    MakeNotCurrent();
  }

  /// <summary>
  /// Runs until ExitRenderLoop clears bRender; pumps window messages each pass so input and that
  /// call can arrive.
  /// </summary>
  public void EnterRenderLoop()
  {
    bRender = true;
    PreRenderLoop();

    do
    {
      Application.DoEvents();

      // With no active form the loop sleeps instead of drawing, to avoid spinning the CPU.
      if (Form.ActiveForm == null)
      {
        System.Threading.Thread.Sleep(100);
        continue;
      }

      // Order matters: camera moves before it is set, culling uses the new view, and the 2D
      // overlay is drawn after the 3D scene.
      MakeCurrent();
      StartScene();
      MoveCamera();
      SetCamera();
      CullScene();
      DrawScene();
      Start2D();
      DrawInfo();
      End2D();
      EndScene();
      MakeNotCurrent();
    }
    while (bRender == true);
  }

  public void ExitRenderLoop()
  {
    bRender = false;
  }

  public void SetHighlightObject(CWorldObject HighlightObject)
  {
    this.HighlightObject = HighlightObject;
  }

  public void SetPointFile(CPointFile PointFile)
  {
    this.PointFile = PointFile;
  }

  public void UpdateTextureFilter()
  {
    if (TextureManager == null)
      return;

    MakeCurrent();
    TextureManager.UpdateTextureFilter();
    MakeNotCurrent();
  }

  public void SetMousePressed(bool bMousePressed)
  {
    this.bMousePressed = bMousePressed;
  }

  /// <summary>
  /// Keys not listed are ignored.
  /// </summary>
  public void SetKeyPressed(Keys Key, bool bKeyPressed)
  {
    switch (Key)
    {
      case Keys.ShiftKey:
        bShift = bKeyPressed;
        break;

      case Keys.Left:
        bLeft = bKeyPressed;
        break;

      case Keys.Up:
        bUp = bKeyPressed;
        break;

      case Keys.Right:
        bRight = bKeyPressed;
        break;

      case Keys.Down:
        bDown = bKeyPressed;
        break;

      case Keys.A:
        bA = bKeyPressed;
        break;

      case Keys.D:
        bD = bKeyPressed;
        break;

      case Keys.S:
        bS = bKeyPressed;
        break;

      case Keys.W:
        bW = bKeyPressed;
        break;
    }
  }

  private void MakeCurrent()
  {
    Win32.wglMakeCurrent(hDC, hGLRC);
  }

  /// <summary>
  /// Releases the context so other code on this thread can make it current.
  /// </summary>
  private void MakeNotCurrent()
  {
    Win32.wglMakeCurrent(null, null);
  }

  private void BuildFont(string FontName)
  {
    IntPtr hFontName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(FontName);
    void* psFontName = hFontName.ToPointer();
    void* hFont;
    void* hOldFont;

    // Reserves 96 display lists for characters 32 to 127; DestroyFont deletes the same range.
    iFontBase = Win32.glGenLists(96);

    // Negative height asks for a 12-pixel character height rather than cell height.
    hFont = Win32.CreateFontA(
      -12,
      0,
      0,
      0,
      Win32.FW_BOLD,
      Win32.FALSE,
      Win32.FALSE,
      Win32.FALSE,
      Win32.ANSI_CHARSET,
      Win32.OUT_TT_PRECIS,
      Win32.CLIP_DEFAULT_PRECIS,
      Win32.ANTIALIASED_QUALITY,
      Win32.FF_DONTCARE | Win32.DEFAULT_PITCH,
      (sbyte*)psFontName);

    hOldFont = Win32.SelectObject(hDC, hFont);

    Win32.wglUseFontBitmapsA(hDC, 32, 96, iFontBase);

    // The original font is restored before deleting ours; deleting a selected font would fail.
    Win32.SelectObject(hDC, hOldFont);
    Win32.DeleteObject(hFont);

    IntPtr temp = new IntPtr(psFontName);
    System.Runtime.InteropServices.Marshal.FreeHGlobal(temp);
  }

  private void DestroyFont()
  {
    Win32.glDeleteLists(iFontBase, 96);
  }

  private void PreRenderLoop()
  {
    Camera.InitializePerformanceCounter();
  }

  private void ClearBuffers()
  {
    Win32.glClear(Win32.GL_COLOR_BUFFER_BIT | Win32.GL_DEPTH_BUFFER_BIT);
    Win32.glLoadIdentity();
  }

  private void SetCamera()
  {
    Camera.SetCamera();
  }

  private void CullScene()
  {
    // Counter is reset before each pass so it counts only this frame's culled brushes.
    Frustum->iBrushesCulled = 0;
    Win32.CalculateFrustum(Frustum);
    World.CullWorld(Frustum);
  }

  private void StartScene()
  {
    ClearBuffers();
  }

  private void EndScene()
  {
    RenderToScreen();
  }

  private void DrawScene()
  {
    switch (Config.eRenderMode)
    {
      case RenderMode.Textured:
        World.DrawWorldTextured();
        break;

      case RenderMode.Solid:
        World.DrawWorldSolid();
        break;

      case RenderMode.WireFrame:
        World.DrawWorldWireFrame();
        break;

      case RenderMode.Points:
        World.DrawWorldPoints();
        break;
    }

    // Outline, selection and trace draw after the main view so they appear over it.
    if (Config.bOutlineScene)
      World.Outline();

    if (Config.bDrawSelection && HighlightObject != null)
      HighlightObject.Highlight(false);

    if (PointFile != null)
      PointFile.DrawPoints();
  }

  /// <summary>
  /// Switches to pixel coordinates with the origin top-left, y growing downward.
  /// </summary>
  private void Start2D()
  {
    Win32.glMatrixMode(Win32.GL_PROJECTION);
    Win32.glPushMatrix();
    Win32.glLoadIdentity();

    Win32.gluOrtho2D(0, Frustum->fWidth, 0, Frustum->fHeight);
    // Flip y and shift down by the height so row 0 is the top of the window.
    Win32.glScalef(1, -1, 1);
    Win32.glTranslatef(0, -Frustum->fHeight, 0);

    Win32.glMatrixMode(Win32.GL_MODELVIEW);
    Win32.glPushMatrix();
    Win32.glLoadIdentity();

    Win32.glDisable(Win32.GL_DEPTH_TEST);
    Win32.glDisable(Win32.GL_CULL_FACE);
  }

  /// <summary>
  /// Pops modelview first, then projection, mirroring the pushes in Start2D.
  /// </summary>
  private void End2D()
  {
    Win32.glPopMatrix();

    Win32.glMatrixMode(Win32.GL_PROJECTION);
    Win32.glPopMatrix();

    Win32.glMatrixMode(Win32.GL_MODELVIEW);
  }

  private void RenderToScreen()
  {
    Win32.glFlush();
    Win32.SwapBuffers(hDC);
  }

  private HWND__* hWND;
  private HDC__* hDC;
  private HGLRC__* hGLRC;

  private bool bRender;

  private uint iFontBase;

  private Vertex2i vMouseOld;
  private Vertex2i vMouseNew;
  private bool bMousePressed;

  private bool bW;
  private bool bA;
  private bool bS;
  private bool bD;
  private bool bShift;

  private bool bUp;
  private bool bDown;
  private bool bRight;
  private bool bLeft;

  private CConfig Config;
  private CFrustum* Frustum;
  private CCamera Camera;
  private CTextureManager TextureManager;

  private CWorldObject HighlightObject;

  private CWorld World;
  private CPointFile PointFile;

  private CRichTextBox txtConsole;
}
