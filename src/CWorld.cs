/*
 * The world is the root of the entity, brush and face tree. It counts brushes, builds bounding
 * boxes, picks random colours, culls and sets texture coordinates by walking every entity. Each
 * draw mode sets its own culling, depth and texture state first. The filled modes also switch on
 * lighting and fog when they are configured, and switch them off again afterwards, so the next
 * pass starts without them. GetBrushCount returns the count cached by the last UpdateBrushCount,
 * not a live count.
 */
using System;
using System.Collections;

internal sealed class CWorld : CWorldObject
{
  public CWorld(CConfig Config) : base(Config)
  {
    Entities = new ArrayList();
  }

  public void AddEntity(CEntity Entity)
  {
    Entities.Add(Entity);
  }

  public ArrayList GetEntities()
  {
    return Entities;
  }

  public int GetBrushCount()
  {
    return iBrushCount;
  }

  public void UpdateBrushCount()
  {
    // Reset first, so calling this again after entities change gives a fresh total.
    iBrushCount = 0;

    for (int I = 0; I < Entities.Count; I++)
      iBrushCount += ((CEntity)Entities[I]).GetBrushCount();
  }

  public void UpdateBoundingBoxes()
  {
    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).UpdateBoundingBoxes();
  }

  public void UpdateColors()
  {
    // Next(256) returns 0 to 255, so the byte cast never wraps.
    Random Random = new Random();
    CEntity Entity;
    int K;

    for (int I = 0; I < Entities.Count; I++)
    {
      Entity = (CEntity)Entities[I];

      Entity.SetColor((byte)Random.Next(256), (byte)Random.Next(256), (byte)Random.Next(256));

      for (K = 0; K < Entity.GetBrushes().Count; K++)
        ((CBrush)Entity.GetBrushes()[K]).SetColor((byte)Random.Next(256), (byte)Random.Next(256), (byte)Random.Next(256));
    }
  }

  public unsafe void CullWorld(CFrustum* Frustum)
  {
    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).CullEntity(Frustum);
  }

  public void UpdateTexCoords(CTextureManager TextureManager)
  {
    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).UpdateTexCoords(TextureManager);
  }

  public void DrawWorldTextured()
  {
    // With culling on, the front faces are culled as the engine set up, so only faces seen from
    // outside draw; the depth test keeps the nearest.
    Win32.glEnable(Win32.GL_CULL_FACE);
    Win32.glEnable(Win32.GL_DEPTH_TEST);
    Win32.glEnable(Win32.GL_TEXTURE_2D);

    // White, so the texture keeps its own colours instead of taking on a tint.
    Win32.glColor3ub(255, 255, 255);

    if (Config.bLightScene)
    {
      Win32.glEnable(Win32.GL_LIGHTING);
      Win32.glEnable(Win32.GL_LIGHT0);
      Win32.glEnable(Win32.GL_LIGHT1);
    }

    if (Config.bFog)
      Win32.glEnable(Win32.GL_FOG);

    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).DrawEntityTextured();

    if (Config.bFog)
      Win32.glDisable(Win32.GL_FOG);

    if (Config.bLightScene)
    {
      Win32.glDisable(Win32.GL_LIGHT0);
      Win32.glDisable(Win32.GL_LIGHT1);
      Win32.glDisable(Win32.GL_LIGHTING);
    }
  }

  public void DrawWorldSolid()
  {
    Win32.glEnable(Win32.GL_CULL_FACE);
    Win32.glEnable(Win32.GL_DEPTH_TEST);
    Win32.glDisable(Win32.GL_TEXTURE_2D);

    if (Config.bLightScene)
    {
      Win32.glEnable(Win32.GL_LIGHTING);
      Win32.glEnable(Win32.GL_LIGHT0);
      Win32.glEnable(Win32.GL_LIGHT1);
    }

    if (Config.bFog)
      Win32.glEnable(Win32.GL_FOG);

    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).DrawEntitySolid();

    if (Config.bFog)
      Win32.glDisable(Win32.GL_FOG);

    if (Config.bLightScene)
    {
      Win32.glDisable(Win32.GL_LIGHT0);
      Win32.glDisable(Win32.GL_LIGHT1);
      Win32.glDisable(Win32.GL_LIGHTING);
    }
  }

  public void DrawWorldWireFrame()
  {
    // Every edge and point has to show, so neither culling nor the depth test is used.
    Win32.glDisable(Win32.GL_CULL_FACE);
    Win32.glDisable(Win32.GL_DEPTH_TEST);
    Win32.glDisable(Win32.GL_TEXTURE_2D);

    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).DrawEntityWireFrame();
  }

  public void DrawWorldPoints()
  {
    Win32.glDisable(Win32.GL_CULL_FACE);
    Win32.glDisable(Win32.GL_DEPTH_TEST);
    Win32.glDisable(Win32.GL_TEXTURE_2D);

    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).DrawEntityPoints();
  }

  public override void Highlight(bool bPrepared)
  {
    if (!bPrepared)
      PrepareHighlight();

    // true, because the state was set once here and the entities must not set it again.
    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).Highlight(true);
  }

  /// <summary>
  /// Draws every face's edges over the scene in the outline colour.
  /// </summary>
  public void Outline()
  {
    // The textured pass leaves texturing on, which would otherwise tint the outline colour.
    Win32.glDisable(Win32.GL_TEXTURE_2D);
    Win32.glDisable(Win32.GL_LIGHTING);
    Win32.glColor4f(Config.cOutlineColor.R, Config.cOutlineColor.G, Config.cOutlineColor.B, Config.cOutlineColor.A);

    for (int I = 0; I < Entities.Count; I++)
      ((CEntity)Entities[I]).Outline();
  }

  /// <summary>
  /// Cached by UpdateBrushCount.
  /// </summary>
  private int iBrushCount;
  private ArrayList Entities;
}
