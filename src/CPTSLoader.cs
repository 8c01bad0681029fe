/// <summary>
/// Holds the config and console for point trail loading; LoadPTSFile is called from the main form.
/// </summary>
class CPTSLoader
{
    CConfig Config;
    CRichTextBox txtConsole;

    public CPTSLoader(CConfig Config, CRichTextBox txtConsole)
    {
        this.Config = Config;
        this.txtConsole = txtConsole;
    }
}
