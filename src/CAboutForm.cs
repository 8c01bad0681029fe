/*
 * A fixed-size About dialog showing the assembly version and language; closing it only hides it,
 * so the same instance can be shown again.
 */
using System;
using System.Windows.Forms;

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

  public CAboutForm()
  {
    InitializeComponent();
  }

  /// <summary>
  /// Only what the program knows of itself: its version and language.
  /// </summary>
  private void InitializeComponent()
  {
    grpAbout = new GroupBox();
    lblVersion = new Label();
    lblAuthor = new Label();
    lblDate = new Label();
    lblLanguage = new Label();
    lblLines = new Label();
    lnkDalledorTools = new LinkLabel();
    cmdOK = new Button();

    SuspendLayout();

    lblVersion.Text = "Version " + typeof(CAboutForm).Assembly.GetName().Version.ToString();
    lblLanguage.Text = "Language: C#";

    Label[] Labels = new Label[] { lblVersion, lblLanguage, lblAuthor, lblDate, lblLines, lnkDalledorTools };

    for (int I = 0; I < Labels.Length; I++)
    {
      Labels[I].SetBounds(12, 20 + I * 22, 240, 20);
      grpAbout.Controls.Add(Labels[I]);
    }

    grpAbout.Text = "MAP Viewer";
    grpAbout.SetBounds(8, 8, 264, 160);

    cmdOK.Text = "OK";
    cmdOK.SetBounds(100, 176, 80, 26);
    cmdOK.Click += new EventHandler(cmdOK_Click);

    AcceptButton = cmdOK;
    ClientSize = new System.Drawing.Size(280, 212);
    Controls.Add(grpAbout);
    Controls.Add(cmdOK);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    MinimizeBox = false;
    ShowInTaskbar = false;
    StartPosition = FormStartPosition.CenterParent;
    Text = "About";
    Closing += new System.ComponentModel.CancelEventHandler(CAboutForm_Closeing);

    ResumeLayout(false);
  }

  private void CAboutForm_Closeing(object sender, System.ComponentModel.CancelEventArgs e)
  {
    // Cancelling the close keeps the form and its controls alive for the next time it is shown.
    e.Cancel = true;
    Hide();
  }

  private void cmdOK_Click(object sender, EventArgs e)
  {
    Hide();
  }
}
