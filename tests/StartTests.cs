/*
 * Checks the form's start-up state, that Exit disposes it, and that About can be opened and closed
 * twice.
 */
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartsWithItsGLViewAndExitEndsIt()
    {
        CMainForm Form = H.Start();

        Assert.Contains("GL renderer: ", H.Console(Form));
        Assert.False(H.Get<MenuItem>(Form, "cmdRecentFiles").Visible);
        Assert.False(H.Get<MenuItem>(Form, "cmdUnloadPointFile").Enabled);

        H.Call(Form, "Exit");

        Assert.True(Form.IsDisposed);
    }

    [Fact]
    public void AboutOpensHidesAndOpensAgain()
    {
        CMainForm Form = H.Start();
        CAboutForm About = H.Get<CAboutForm>(Form, "AboutForm");

        for (int I = 0; I < 2; I++)
        {
            bool bShown = false;
            // The queued delegate can only have run by the time OnClick returns if messages are
            // pumped while About is open; it records that About was visible and closes it with OK.
            Form.BeginInvoke(new MethodInvoker(delegate { bShown = About.Visible; H.Get<Button>(About, "cmdOK").PerformClick(); }));
            H.Call(H.Get<MenuItem>(Form, "cmdAbout"), "OnClick", System.EventArgs.Empty);

            Assert.True(bShown);
            Assert.False(About.Visible);
            Assert.True(Form.Enabled);
        }

        H.Call(Form, "Exit");
    }
}
