using System;
using System.Windows.Forms;

/// <summary>
/// Hidden instead of disposed so the same instance can be shown again.
/// </summary>
internal class CAboutForm : Form
{
  private GroupBox grpAbout;
  private Label lblVersion;
  private Label lblAuthor;
  private Label lblDate;
  private Label lblLanguage;
  private Label lblLines;
  private LinkLabel lnkDalledorTools;
  private Button cmdOK;

  private void CAboutForm_Closeing(object sender, System.ComponentModel.CancelEventArgs e)
  {
    // Cancelling the close keeps the form alive; only Hide is applied.
    e.Cancel = true;
    Hide();
  }

  private void cmdOK_Click(object sender, EventArgs e)
  {
    Hide();
  }
}
