/// <summary>
/// Keeps a fixed number of points in an unmanaged buffer that the caller fills through GetVertices.
/// When the configuration enables the point file, it draws them as one red line strip through a GL
/// vertex array, with depth testing on and texturing and culling off. The buffer is freed when the
/// object is finalized.
/// </summary>
internal unsafe sealed class CPointFile
{
  public unsafe CPointFile(CConfig Config, int iNumPoints)
  {
    this.Config = Config;
    this.iNumPoints = iNumPoints;

    // Unmanaged buffer of iNumPoints vertices, freed by the finalizer.
    Vertices = (Vertex3f*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(Vertex3f) * iNumPoints).ToPointer();
  }

  ~CPointFile()
  {
    System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)Vertices);
  }

  public Vertex3f* GetVertices()
  {
    return Vertices;
  }

  public unsafe void DrawPoints()
  {
    if (!Config.bDrawPointFile)
      return;

    Win32.glEnable(Win32.GL_DEPTH_TEST);
    Win32.glDisable(Win32.GL_CULL_FACE);
    Win32.glDisable(Win32.GL_TEXTURE_2D);
    Win32.glColor3ub(255, 0, 0);

    Win32.glEnableClientState(Win32.GL_VERTEX_ARRAY);
    Win32.glVertexPointer(3, Win32.GL_FLOAT, sizeof(Vertex3f), Vertices);
    Win32.glDrawArrays(Win32.GL_LINE_STRIP, 0, iNumPoints);
    Win32.glDisableClientState(Win32.GL_VERTEX_ARRAY);
  }

  private CConfig Config;
  private int iNumPoints;
  private Vertex3f* Vertices;
}
