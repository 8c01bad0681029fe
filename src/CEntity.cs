using System.Collections;

/// <summary>
/// Holds brushes and key/value properties; drawing and culling pass through to each brush.
/// </summary>
internal unsafe class CEntity : CWorldObject
{
  public void AddBrush(CBrush Brush)
  {
    Brushes.Add(Brush);
  }

  public void AddArgVal(CArgVal ArgVal)
  {
    ArgVals.Add(ArgVal);
  }

  public ArrayList GetArgVals()
  {
    return ArgVals;
  }

  public ArrayList GetBrushes()
  {
    return Brushes;
  }

  public int GetBrushCount()
  {
    return Brushes.Count;
  }

  /// <summary>
  /// Every brush is tested even after one is culled, because each brush keeps its own culled flag.
  /// The entity flag is true if any brush was culled.
  /// </summary>
  public void CullEntity(CFrustum* Frustum)
  {
    bCulled = false;

    for (int I = 0; I < Brushes.Count; I++)
      bCulled |= ((CBrush)Brushes[I]).CullBrush(Frustum);
  }

  public void UpdateTexCoords(CTextureManager TextureManager)
  {
    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).UpdateTedCoords(TextureManager);
  }

  public void DrawEntityTextured()
  {
    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).DrawBrushTextured();
  }

  public void DrawEntitySolid()
  {
    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).DrawBrushSolid();
  }

  public void DrawEntityWireFrame()
  {
    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).DrawBrushWireFrame();
  }

  public void DrawEntityPoints()
  {
    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).DrawBrushPoints();
  }

  /// <summary>
  /// Prepares highlight once, then passes true so children skip their own setup.
  /// </summary>
  public override void Highlight(bool bPrepared)
  {
    if (!bPrepared)
      PrepareHighlight();

    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).Highlight(true);
  }

  public void Outline()
  {
    for (int I = 0; I < Brushes.Count; I++)
      ((CBrush)Brushes[I]).Outline();
  }

  private Color3uc Color;
  private bool bCulled;
  private BoundingBox Box;
  private ArrayList ArgVals;
  private ArrayList Brushes;
}
