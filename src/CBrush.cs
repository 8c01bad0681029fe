using System.Collections;

internal unsafe class CBrush : CWorldObject
{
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

  /// <summary>
  /// Stores the result so the textured draw can skip this brush, and counts culled brushes on the
  /// frustum for display.
  /// </summary>
  public bool CullBrush(CFrustum* Frustum)
  {
    BoundingBox Box = this.Box;
    bCulled = !Win32.BoxInFrustum(Frustum, Box);

    if (bCulled)
      Frustum->iBrushesCulled++;

    return bCulled;
  }

  public void UpdateTedCoords(CTextureManager TextureManager)
  {
    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).UpdateTexCoords(TextureManager);
  }

  public void DrawBrushTextured()
  {
    if (bCulled)
      return;

    for (int I = 0; I < Faces.Count; I++)
      ((CFace)Faces[I]).DrawFaceTextured();
  }

  /// <summary>
  /// Sets up highlight state once, then tells each face it is already prepared.
  /// </summary>
  public override void Highlight(bool bPrepared)
  {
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
