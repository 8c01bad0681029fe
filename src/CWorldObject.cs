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

  protected CConfig Config;
}
