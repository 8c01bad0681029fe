/*
 * Appends text at the end of the box in a given colour by placing an empty selection there first.
 */
using System.Drawing;
using System.Windows.Forms;

internal class CRichTextBox : RichTextBox
{
    public void Print(string sString, Color cColor)
    {
        base.Focus();
        base.SelectionStart = this.TextLength;
        Color col = cColor;
        base.SelectionColor = col;
        base.AppendText(sString);
    }
}
