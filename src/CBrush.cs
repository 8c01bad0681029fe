/*
 * A brush is a list of faces with one flat colour, an axis-aligned bounding box and a culled flag.
 * UpdateBoundingBox has to run after the faces are added, so that CullBrush tests a current box
 * against the frustum. The flag CullBrush sets makes DrawBrushTextured skip the brush, while the
 * solid, wire-frame and point draws ignore it. Each draw sets the colour where it uses one, then
 * hands every face to that face's own draw.
 */
using System.Collections;

internal unsafe class CBrush : CWorldObject
{
  public CBrush(CConfig Config) : base(Config)
  {
    Faces = new ArrayList();
  }

  public void SetColor(byte R, byte G, byte B)
  {
    Color.R = R;
    Color.G = G;
    Color.B = B;
  }

  public static Vertex3f Min(Vertex3f A, Vertex3f B)
  {
    // A is a struct copy, so changing it leaves the caller's vertex as it was; the result is the
    // per-axis minimum, e.g. (1,5,2) and (3,0,2) give (1,0,2).
    A.X = System.Math.Min(A.X, B.X);
    A.Y = System.Math.Min(A.Y, B.Y);
    A.Z = System.Math.Min(A.Z, B.Z);
    return A;
  }

  public static Vertex3f Max(Vertex3f A, Vertex3f B)
  {
    A.X = System.Math.Max(A.X, B.X);
    A.Y = System.Math.Max(A.Y, B.Y);
    A.Z = System.Math.Max(A.Z, B.Z);
    return A;
  }

  /// <summary>
  /// The box around every vertex of every face.
  /// </summary>
  public void UpdateBoundingBox()
  {
    bool bFirst = true;

    for (int I = 0; I < Faces.Count; I++)
    {
      CFace Face = (CFace)Faces[I];
      Vertex3f* Vertices = Face.GetVertices();

      for (int J = 0; J < Face.GetVertexCount(); J++)
      {
        // The first vertex seeds both corners; without this the default zero box would always
        // include the origin. With no faces or vertices the box keeps its previous value.
        Box.vNegBound = bFirst ? Vertices[J] : Min(Box.vNegBound, Vertices[J]);
        Box.vPosBound = bFirst ? Vertices[J] : Max(Box.vPosBound, Vertices[J]);
        bFirst = false;
      }
    }
  }

  public void AddFace(CFace Face)
  {
    Faces.Add(Face);
  }

  public ArrayList GetFaces()
  {
    return Faces;
  }

  public BoundingBox GetBoundingBox()
  {
    BoundingBox Box = this.Box;
    return Box;
  }

  public bool CullBrush(CFrustum* Frustum)
  {
    BoundingBox Box = this.Box;
    bCulled = !Win32.BoxInFrustum(Frustum, Box);

    // The count is kept on the shared frustum, so the engine can show how many brushes were culled
    // this frame.
    if (bCulled)
      Frustum->iBrushesCulled++;

    return bCulled;
  }

  public void UpdateTedCoords(CTextureManager TextureManager)
  {
    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).UpdateTexCoords(TextureManager);
  }

  public void DrawBrushSolid()
  {
    Win32.glColor3ub(Color.R, Color.G, Color.B);

    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).DrawFaceSolid();
  }

  public void DrawBrushWireFrame()
  {
    Win32.glColor3ub(Color.R, Color.G, Color.B);

    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).DrawFaceWireFrame();
  }

  public void DrawBrushPoints()
  {
    Win32.glColor3ub(Color.R, Color.G, Color.B);

    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).DrawFacePoints();
  }

  public void DrawBrushTextured()
  {
    // Reads the flag from the last CullBrush; a brush that was never culled is drawn.
    if (bCulled)
      return;

    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).DrawFaceTextured();
  }

  public override void Highlight(bool bPrepared)
  {
    // The highlight state is set once here, and the faces get true so they don't set it again.
    if (!bPrepared)
      PrepareHighlight();

    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).Highlight(true);
  }

  public void Outline()
  {
    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).Outline();
  }

  private Color3uc Color;
  private bool bCulled;
  private BoundingBox Box;
  private ArrayList Faces;
}
