/*
 * Draws a loaded world with OpenGL into a picture box's window. The constructor sets up the
 * context, lights, fog and a bitmap font. SetWorld loads the textures, and Resize keeps the
 * projection and the shared frustum in step with the window. The public methods that make GL calls
 * each make the context current and release it afterwards. EnterRenderLoop redraws continuously
 * until ExitRenderLoop clears its flag, moving the camera from key and mouse state fed by
 * SetKeyPressed, SetMousePosition and SetMousePressed; Paint draws a single frame.
 */
using System;
using System.Windows.Forms;

internal unsafe partial class CEngine
{
  /// <summary>
  /// Creates the GL context on the picture box's window and sets the state every frame starts
  /// from; the context is left not current.
  /// </summary>
  public CEngine(CConfig Config, PictureBox pic3D, CRichTextBox txtConsole)
  {
    this.Config = Config;
    this.txtConsole = txtConsole;

    // The picture box's window handle gives the device context that the pixel format and the GL
    // context are bound to.
    hWND = (HWND__*)pic3D.Handle.ToPointer();
    hDC = Win32.GetDC(hWND);

    tagPIXELFORMATDESCRIPTOR Pfd = new tagPIXELFORMATDESCRIPTOR();
    Pfd.nSize = (ushort)sizeof(tagPIXELFORMATDESCRIPTOR);
    Pfd.nVersion = 1;
    Pfd.dwFlags = Win32.PFD_DRAW_TO_WINDOW | Win32.PFD_SUPPORT_OPENGL | Win32.PFD_DOUBLEBUFFER;
    Pfd.iPixelType = Win32.PFD_TYPE_RGBA;
    Pfd.cColorBits = Config.bColorBits;
    Pfd.cDepthBits = Config.bDepthBits;
    Pfd.iLayerType = Win32.PFD_MAIN_PLANE;

    // The pixel format must be set on the DC before wglCreateContext; ChoosePixelFormat picks the
    // closest format to the requested colour and depth bits.
    Win32.SetPixelFormat(hDC, Win32.ChoosePixelFormat(hDC, &Pfd), &Pfd);
    hGLRC = Win32.wglCreateContext(hDC);

    // The context has to be current for the GL state calls that follow.
    MakeCurrent();

    Win32.glClearColor(Config.cBackColor.R, Config.cBackColor.G, Config.cBackColor.B, Config.cBackColor.A);
    Win32.glDepthFunc(Win32.GL_LEQUAL);
    Win32.glShadeModel(Win32.GL_SMOOTH);
    // The loader winds each face counter-clockwise as seen from inside its brush, so the faces
    // seen from outside are the back faces and the front faces are the ones culled.
    Win32.glCullFace(Win32.GL_FRONT);
    Win32.glHint(Win32.GL_PERSPECTIVE_CORRECTION_HINT, Win32.GL_NICEST);

    Color4f cFogColor = Config.cFogColor;
    // Exp and Exp2 map to GL's exponential modes; any other fog mode falls back to linear.
    Win32.glFogi(Win32.GL_FOG_MODE, Config.eFogMode == FogMode.Exp ? Win32.GL_EXP : Config.eFogMode == FogMode.Exp2 ? Win32.GL_EXP2 : Win32.GL_LINEAR);
    // The colour is copied to a local so its address can be taken; glFogfv reads four floats from
    // that address.
    Win32.glFogfv(Win32.GL_FOG_COLOR, (float*)&cFogColor);
    Win32.glFogf(Win32.GL_FOG_DENSITY, Config.fFogDensity);
    Win32.glFogf(Win32.GL_FOG_START, Config.fFogStart);
    Win32.glFogf(Win32.GL_FOG_END, Config.fFogEnd);

    // Two directional lights in eye space: one from the viewer, a weaker one from above.
    float* fLight = stackalloc float[4];
    SetFloats(fLight, 0.2f, 0.2f, 0.2f, 1);
    Win32.glLightfv(Win32.GL_LIGHT0, Win32.GL_AMBIENT, fLight);
    SetFloats(fLight, 0.6f, 0.6f, 0.6f, 1);
    Win32.glLightfv(Win32.GL_LIGHT0, Win32.GL_DIFFUSE, fLight);
    SetFloats(fLight, 0, 0, 1, 0);
    Win32.glLightfv(Win32.GL_LIGHT0, Win32.GL_POSITION, fLight);
    SetFloats(fLight, 0.2f, 0.2f, 0.2f, 1);
    Win32.glLightfv(Win32.GL_LIGHT1, Win32.GL_DIFFUSE, fLight);
    SetFloats(fLight, 0, 1, 0, 0);
    Win32.glLightfv(Win32.GL_LIGHT1, Win32.GL_POSITION, fLight);
    SetFloats(fLight, 1, 1, 1, 1);
    // Front and back get a white material, since the faces seen from outside are back faces.
    Win32.glMaterialfv(Win32.GL_FRONT_AND_BACK, Win32.GL_AMBIENT_AND_DIFFUSE, fLight);

    // Builds 96 display lists, one for each character code from 32 to 127, which DrawText calls.
    BuildFont("Courier New");

    txtConsole.Print("GL vendor: " + new string((sbyte*)Win32.glGetString(Win32.GL_VENDOR)) + "\n", System.Drawing.Color.Black);
    txtConsole.Print("GL renderer: " + new string((sbyte*)Win32.glGetString(Win32.GL_RENDERER)) + "\n", System.Drawing.Color.Black);
    txtConsole.Print("GL version: " + new string((sbyte*)Win32.glGetString(Win32.GL_VERSION)) + "\n", System.Drawing.Color.Black);

    // Released, because each later call makes the context current itself.
    MakeNotCurrent();

    Camera = new CCamera(Config);
    // Allocated on the unmanaged heap, because the native frustum routines take a pointer to it.
    Frustum = Win32.InitFrustum((CFrustum*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(CFrustum)).ToPointer());
    Win32.ResetCounter(Frustum);
  }

  private static void SetFloats(float* fValues, float f0, float f1, float f2, float f3)
  {
    fValues[0] = f0;
    fValues[1] = f1;
    fValues[2] = f2;
    fValues[3] = f3;
  }

  /// <summary>
  /// Viewport and perspective for a view of the given size in pixels.
  /// </summary>
  public void Resize(int iWidth, int iHeight)
  {
    MakeCurrent();

    Win32.glViewport(0, 0, iWidth, iHeight);
    Win32.glMatrixMode(Win32.GL_PROJECTION);
    Win32.glLoadIdentity();
    // The aspect is width over height: an 800 by 600 view gives 1.333.
    Win32.gluPerspective(Config.fFrustumFieldOfView, (double)iWidth / iHeight, Config.fFrustumZNear, Config.fFrustumZFar);
    Win32.glMatrixMode(Win32.GL_MODELVIEW);
    Win32.glLoadIdentity();

    MakeNotCurrent();

    // The frustum keeps the size as well, and Start2D reads it for the pixel-space projection.
    Win32.SetAspect(Frustum, (float)iWidth / iHeight);
    Win32.SetWidth(Frustum, iWidth);
    Win32.SetHeight(Frustum, iHeight);
  }

  public void SetMousePosition(int iX, int iY)
  {
    vMouseNew.X = iX;
    vMouseNew.Y = iY;
  }

  /// <summary>
  /// Hands a loaded world to the engine: the old textures go, the new ones are loaded and the
  /// faces' texture coordinates set.
  /// </summary>
  public void SetWorld(CWorld World, CTextureManager TextureManager)
  {
    // The old textures are deleted through the previous manager before it is replaced; on the
    // first call there is no manager and nothing happens.
    DestroyTextures();

    this.World = World;
    this.TextureManager = TextureManager;
    // An object picked in the previous world must not be highlighted in the new one.
    HighlightObject = null;

    MakeCurrent();
    // Textures must load before the coordinates are set, because the coordinates are divided by
    // each texture's width and height.
    TextureManager.LoadTextures(World);
    World.UpdateTexCoords(TextureManager);
    MakeNotCurrent();
  }

  /// <summary>
  /// The mouse turns the view while the left button is held; W/S and Up/Down move forward and
  /// back, A/D and Left/Right sideways, faster while Shift is held.
  /// </summary>
  private void MoveCamera()
  {
    // Time is measured once per frame, and it scales the move distance so the speed does not
    // depend on the frame rate.
    Camera.UpdateTimeElapsed();

    if (bMousePressed)
      Camera.Turn(vMouseNew.X - vMouseOld.X, vMouseNew.Y - vMouseOld.Y);

    // The old position follows the new one even while the button is up, so pressing it does not
    // jump the view by the movement made while it was released.
    vMouseOld = vMouseNew;

    // For example, a speed of 0.5 per millisecond over a 20 ms frame moves 10 units, or 30 with a
    // boost of 3.
    float fDistance = Config.fCameraSpeed * Camera.GetTimeElapsed() * (bShift ? Config.fCameraBoost : 1);

    // Opposite keys cancel each other: W held together with S gives no forward movement.
    Camera.Move(((bW || bUp) ? fDistance : 0) - ((bS || bDown) ? fDistance : 0), ((bD || bRight) ? fDistance : 0) - ((bA || bLeft) ? fDistance : 0));
  }

  /// <summary>
  /// Frames per second, the world's brushes and the brushes culled this frame, top-left.
  /// </summary>
  private void DrawInfo()
  {
    // Textured drawing leaves texturing on, which would tint the bitmap font.
    Win32.glDisable(Win32.GL_TEXTURE_2D);
    Win32.glColor4f(Config.cForeColor.R, Config.cForeColor.G, Config.cForeColor.B, Config.cForeColor.A);

    // Y counts down from the top because Start2D flips the axis; the lines are 14 pixels apart.
    DrawText(4, 14, "FPS: " + Camera.GetFPS().ToString("0"));
    DrawText(4, 28, "Brushes: " + World.GetBrushCount().ToString());
    DrawText(4, 42, "Culled: " + Win32.GetCounter(Frustum).ToString());
  }

  private void DrawText(int iX, int iY, string sText)
  {
    // ASCII turns any character outside it into '?', which still falls within the 32 to 127 lists.
    byte[] Text = System.Text.Encoding.ASCII.GetBytes(sText);

    Win32.glRasterPos2i(iX, iY);
    // Saving the list state keeps the glListBase change from reaching other display-list calls.
    Win32.glPushAttrib(Win32.GL_LIST_BIT);
    // Each byte calls list iFontBase + byte - 32, so 'A' (65) calls iFontBase + 33.
    Win32.glListBase(iFontBase - 32);

    fixed (byte* pText = Text)
      Win32.glCallLists(Text.Length, Win32.GL_UNSIGNED_BYTE, pText);

    Win32.glPopAttrib();
  }

  public void Destroy()
  {
    MakeCurrent();
    DestroyFont();
    MakeNotCurrent();
    // DestroyTextures makes the context current itself, so it runs after the font has been
    // released.
    DestroyTextures();
      
    // The DC and the context are released last, once nothing else needs them.
    Win32.ReleaseDC(hWND, hDC);
    Win32.wglDeleteContext(hGLRC);
  }

  public void Paint()
  {
    if (World == null)
      return;

    // Unlike the render loop, this neither moves the camera nor culls, so the culled flags and
    // count from the last culled frame stay as they were.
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

  public void EnterRenderLoop()
  {
    // A loop already running (this call came through its DoEvents) or no world: nothing to start.
    if (bRender || World == null)
      return;

    bRender = true;
    PreRenderLoop();

    do
    {
      // DoEvents runs the message queue, so key, mouse and ExitRenderLoop calls arrive between
      // frames.
      Application.DoEvents();

      // While no form of the application is active, it sleeps instead of drawing.
      if (Form.ActiveForm == null)
      {
        System.Threading.Thread.Sleep(100);
        continue;
      }

      MakeCurrent();
      StartScene();
      // The camera moves before SetCamera loads its view, and culling follows so that it uses the
      // new view.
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
    // Only clears the flag; the loop stops after the frame it is on.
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

  public void SetKeyPressed(Keys Key, bool bKeyPressed)
  {
    // Keys other than these are ignored.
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

  private void MakeNotCurrent()
  {
    // A null DC and context release the current context from this thread.
    Win32.wglMakeCurrent(null, null);
  }

  private void BuildFont(string FontName)
  {
    // The font name is copied as ANSI for CreateFontA and freed at the end.
    IntPtr hFontName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(FontName);
    void* psFontName = hFontName.ToPointer();
    void* hFont;
    void* hOldFont;

    // glGenLists returns the first of 96 consecutive list names.
    iFontBase = Win32.glGenLists(96);

    // A negative height asks for a 12-unit character height rather than a cell height.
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

    // The font must be selected into the DC while the bitmaps are made; the old one is put back
    // before the new font is deleted.
    hOldFont = Win32.SelectObject(hDC, hFont);

    Win32.wglUseFontBitmapsA(hDC, 32, 96, iFontBase);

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
    // Reset for each culled frame, so the count covers only this frame.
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
    // A render mode outside these four draws no world, only the extras below.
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

    // The outline, the highlight and the point file are drawn after the world, on top of it.
    if (Config.bOutlineScene)
      World.Outline();

    if (Config.bDrawSelection && HighlightObject != null)
      HighlightObject.Highlight(false);

    if (PointFile != null)
      PointFile.DrawPoints();
  }

  private void Start2D()
  {
    Win32.glMatrixMode(Win32.GL_PROJECTION);
    Win32.glPushMatrix();
    Win32.glLoadIdentity();

    // A pixel-space projection, then flipped so that y = 0 is the top edge: a point at y is drawn
    // at height - y.
    Win32.gluOrtho2D(0, Frustum->fWidth, 0, Frustum->fHeight);
    Win32.glScalef(1, -1, 1);
    Win32.glTranslatef(0, -Frustum->fHeight, 0);

    Win32.glMatrixMode(Win32.GL_MODELVIEW);
    Win32.glPushMatrix();
    Win32.glLoadIdentity();

    // Depth test and culling are switched off so the text covers the scene; each world draw
    // switches them back on as it needs.
    Win32.glDisable(Win32.GL_DEPTH_TEST);
    Win32.glDisable(Win32.GL_CULL_FACE);
  }

  private void End2D()
  {
    // Pops the modelview matrix first (still the current mode), then the projection, leaving
    // modelview current for the 3D code.
    Win32.glPopMatrix();

    Win32.glMatrixMode(Win32.GL_PROJECTION);
    Win32.glPopMatrix();

    Win32.glMatrixMode(Win32.GL_MODELVIEW);
  }

  private void RenderToScreen()
  {
    // The frame is drawn in the back buffer and shown by the swap.
    Win32.glFlush();
    Win32.SwapBuffers(hDC);
  }

  private HWND__* hWND;
  private HDC__* hDC;
  private HGLRC__* hGLRC;

  /// <summary>
  /// Set while EnterRenderLoop runs, which also stops a second loop from starting inside it.
  /// </summary>
  private bool bRender;

  /// <summary>
  /// The first of the 96 font lists.
  /// </summary>
  private uint iFontBase;

  /// <summary>
  /// The last mouse position MoveCamera saw; its difference to vMouseNew gives the turn.
  /// </summary>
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
