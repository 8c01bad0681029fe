/*
 * A face keeps one polygon's vertices and texture coordinates in unmanaged arrays, along with its
 * normal, its texture's index in the texture manager, and the U/V axes, shift and scale that map a
 * vertex into texture space. UpdateTexCoords has to run after the manager has loaded the textures,
 * because it reads each texture's GL name and size; until then the coordinates are zero. Each draw
 * sends the vertices in one glBegin/glEnd primitive. Every draw except Highlight skips a
 * special-texture face unless the configuration asks to show them.
 */
using System.Collections;

internal unsafe class CFace : CWorldObject
{
  /// <summary>
  /// Copies the polygon's points (Vector) into the unmanaged vertex array; iIndex is the texture's
  /// index in the texture manager.
  /// </summary>
  public CFace(CConfig Config, ArrayList Points, Vector Normal, int iIndex, Vector vAxisU, Vector vAxisV, Vertex2f vShift, Vertex2f vScale) : base(Config)
  {
    this.iIndex = iIndex;
    this.vAxisU = vAxisU;
    this.vAxisV = vAxisV;
    this.vShift = vShift;
    this.vScale = vScale;

    vNormal.X = Normal.X;
    vNormal.Y = Normal.Y;
    vNormal.Z = Normal.Z;

    iNumVertices = Points.Count;
    // Two unmanaged arrays of iNumVertices entries each, so GL can read a vertex or a coordinate
    // pair through a pointer.
    Vertices = (Vertex3f*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(Vertex3f) * iNumVertices).ToPointer();
    TexCoords = (Vertex2f*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(Vertex2f) * iNumVertices).ToPointer();

    for (int I = 0; I < iNumVertices; I++)
    {
      Vector Point = (Vector)Points[I];
      Vertices[I].X = Point.X;
      Vertices[I].Y = Point.Y;
      Vertices[I].Z = Point.Z;
      // Stays zero until UpdateTexCoords runs.
      TexCoords[I].X = 0;
      TexCoords[I].Y = 0;
    }
  }

  /// <summary>
  /// Takes the GL texture and its size from the manager and projects each vertex on the U and V
  /// axes: s = (vertex . U / U scale + U shift) / width, likewise t with V and the height.
  /// </summary>
  public void UpdateTexCoords(CTextureManager TextureManager)
  {
    // The GL texture name comes from the manager here, not from the constructor, because it only
    // exists once the texture has been loaded.
    iID = TextureManager.GetID(iIndex);
    float fWidth = TextureManager.GetWidth(iIndex);
    float fHeight = TextureManager.GetHeight(iIndex);

    for (int I = 0; I < iNumVertices; I++)
    {
      Vector Vertex = new Vector(Vertices[I].X, Vertices[I].Y, Vertices[I].Z);
      // For example, vertex (64,0,0) with U axis (1,0,0), scale 1, shift 0 and width 128 gives s =
      // 0.5; a scale of 2 gives 0.25.
      TexCoords[I].X = (Vertex.Dot(vAxisU) / vScale.X + vShift.X) / fWidth;
      TexCoords[I].Y = (Vertex.Dot(vAxisV) / vScale.Y + vShift.Y) / fHeight;
    }
  }

  public void DrawFaceTextured()
  {
    if (bSpecialTexture && !Config.bDrawSpecialTextures)
      return;

    // The texture is bound before glBegin, because GL does not accept a bind between glBegin and
    // glEnd.
    Win32.glBindTexture(Win32.GL_TEXTURE_2D, iID);
    Win32.glBegin(Win32.GL_POLYGON);
    // One normal serves the whole face, set before its first vertex.
    Win32.glNormal3f(vNormal.X, vNormal.Y, vNormal.Z);

    for (int I = 0, K = iNumVertices; I < K; I++)
    {
      // The texture coordinate must come before its vertex, since glVertex takes the current
      // coordinate.
      Win32.glTexCoord2fv((float*)(TexCoords + I));
      Win32.glVertex3fv((float*)(Vertices + I));
    }

    Win32.glEnd();
  }

  public void DrawFaceSolid()
  {
    if (bSpecialTexture && !Config.bDrawSpecialTextures)
      return;

    Win32.glBegin(Win32.GL_POLYGON);
    Win32.glNormal3f(vNormal.X, vNormal.Y, vNormal.Z);

    for (int I = 0, K = iNumVertices; I < K; I++)
      Win32.glVertex3fv((float*)(Vertices + I));

    Win32.glEnd();
  }

  public void SetSpecialTexture(bool bSpecialTexture)
  {
    this.bSpecialTexture = bSpecialTexture;
  }

  public void SetTextureID(uint iID)
  {
    this.iID = iID;
  }

  public Vertex3f* GetVertices()
  {
    return Vertices;
  }

  public int GetVertexCount()
  {
    return iNumVertices;
  }

  public void DrawFaceWireFrame()
  {
    if (bSpecialTexture && !Config.bDrawSpecialTextures)
      return;

    Win32.glBegin(Win32.GL_LINE_LOOP);

    for (int I = 0, K = iNumVertices; I < K; I++)
      Win32.glVertex3fv((float*)(Vertices + I));

    Win32.glEnd();
  }

  public void DrawFacePoints()
  {
    if (bSpecialTexture && !Config.bDrawSpecialTextures)
      return;

    Win32.glBegin(Win32.GL_POINTS);

    for (int I = 0, K = iNumVertices; I < K; I++)
      Win32.glVertex3fv((float*)(Vertices + I));

    Win32.glEnd();
  }

  public override void Highlight(bool bPrepared)
  {
    if (!bPrepared)
      PrepareHighlight();

    // Unlike the other draws, this ignores the special-texture setting, so a selected face is
    // outlined even when it is otherwise hidden.
    Win32.glBegin(Win32.GL_LINE_LOOP);

    for (int I = 0, K = iNumVertices; I < K; I++)
      Win32.glVertex3fv((float*)(Vertices + I));

    Win32.glEnd();
  }

  public void Outline()
  {
    if (bSpecialTexture && !Config.bDrawSpecialTextures)
      return;

    Win32.glBegin(Win32.GL_LINE_LOOP);

    for (int I = 0, K = iNumVertices; I < K; I++)
      Win32.glVertex3fv((float*)(Vertices + I));

    Win32.glEnd();
  }

  /// <summary>
  /// Set from outside; while it is true, the draws and the outline skip the face unless special
  /// textures are shown.
  /// </summary>
  private bool bSpecialTexture;

  private int iIndex;
  private uint iID;

  private Vector vAxisU;
  private Vector vAxisV;
  private Vertex2f vShift;
  private Vertex2f vScale;

  private int iNumVertices;
  private Vertex2f* TexCoords;
  private Vertex3f* Vertices;
  private Vertex3f vNormal;
}
