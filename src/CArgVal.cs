/// <summary>
/// A property name and its value, set only by the constructor; entities keep a list of these.
/// </summary>
internal class CArgVal
{
  public CArgVal(string sArg, string sVal)
  {
    this.sArg = sArg;
    this.sVal = sVal;
  }

  public string GetArg()
  {
    return sArg;
  }

  public string GetVal()
  {
    return sVal;
  }

  private string sArg;
  private string sVal;
}
