/// <summary>
/// Base for everything that can be selected and highlighted; the default highlight draws nothing.
/// </summary>
internal abstract class CWorldObject
{
  public CWorldObject(CConfig Config)
  {
    this.Config = Config;
  }

  public virtual void Highlight(bool bPrepared)
  {
  }

  /// <summary>
  /// The state every highlight draws in: no texture, no lighting, the highlight colour.
  /// </summary>
  protected void PrepareHighlight()
  {
    Win32.glDisable(Win32.GL_TEXTURE_2D);
    Win32.glDisable(Win32.GL_LIGHTING);
    Win32.glColor4f(Config.cHighlightColor.R, Config.cHighlightColor.G, Config.cHighlightColor.B, Config.cHighlightColor.A);
  }

  protected CConfig Config;
}
