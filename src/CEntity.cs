/*
 * An entity gathers its name/value properties and its brushes, and passes each culling,
 * texture-coordinate, draw, highlight and outline call down to every brush. Its bounding box is
 * the union of its brushes' boxes. UpdateBoundingBoxes builds it, refreshing each brush's own box
 * first. A property lookup is a linear search that returns the first match, so a later duplicate
 * name is never found.
 */
using System.Collections;

internal unsafe class CEntity : CWorldObject
{
  public CEntity(CConfig Config) : base(Config)
  {
    ArgVals = new ArrayList();
    Brushes = new ArrayList();
  }

  /// <summary>
  /// The value of the first property named sArg, or null when there is none.
  /// </summary>
  public string GetValue(string sArg)
  {
    // The comparison is ordinal and case-sensitive: "ClassName" does not match "classname".
    for (int I = 0; I < ArgVals.Count; I++)
    {
      if (((CArgVal)ArgVals[I]).GetArg() == sArg)
        return ((CArgVal)ArgVals[I]).GetVal();
    }

    return null;
  }

  public string GetName()
  {
    return GetValue("classname");
  }

  public void SetColor(byte R, byte G, byte B)
  {
    Color.R = R;
    Color.G = G;
    Color.B = B;
  }

  /// <summary>
  /// Each brush's box around its vertices, then the entity's box around its brushes.
  /// </summary>
  public void UpdateBoundingBoxes()
  {
    for (int I = 0; I < Brushes.Count; I++)
    {
      CBrush Brush = (CBrush)Brushes[I];
      Brush.UpdateBoundingBox();
      BoundingBox BrushBox = Brush.GetBoundingBox();

      // The first brush seeds the box; with no brushes the box keeps its previous value.
      if (I == 0)
        Box = BrushBox;
      else
      {
        // For example, boxes (0,0,0)-(1,1,1) and (-2,0,0)-(0,3,1) give (-2,0,0)-(1,3,1).
        Box.vNegBound = CBrush.Min(Box.vNegBound, BrushBox.vNegBound);
        Box.vPosBound = CBrush.Max(Box.vPosBound, BrushBox.vPosBound);
      }
    }
  }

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

  public void CullEntity(CFrustum* Frustum)
  {
    // |= does not short-circuit, so every brush is tested and sets its own flag, which
    // DrawBrushTextured reads; bCulled ends true if any brush was culled.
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

  public override void Highlight(bool bPrepared)
  {
    // The state is set once here, and the brushes get true so they leave it alone.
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
