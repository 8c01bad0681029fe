internal unsafe class CFace : CWorldObject
{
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
    // Special-texture faces are skipped unless the config asks for them.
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

  /// <summary>
  /// Unlike the other draw paths, highlighting ignores the special-texture filter. bPrepared true
  /// means the caller already set up highlight state.
  /// </summary>
  public override void Highlight(bool bPrepared)
  {
    if (!bPrepared)
      PrepareHighlight();

    Win32.glBegin(Win32.GL_LINE_LOOP);

    // Vertices is an unmanaged array of iNumVertices entries; the loop reads exactly that many.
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
