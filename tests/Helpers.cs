using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Windows.Forms;
using Xunit;

// One window system, one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Reaches the program's private members the way its own event handlers do, and writes the files
/// the tests load.
/// </summary>
static class H
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static T Get<T>(object o, string sName)
    {
        return (T)o.GetType().GetField(sName, Any).GetValue(o);
    }

    /// <summary>
    /// A pointer field's value, read through IL: Mono cannot box a pointer field by reflection.
    /// </summary>
    public static IntPtr Address(object o, string sName)
    {
        DynamicMethod Read = new DynamicMethod(sName, typeof(IntPtr), new Type[] { typeof(object) }, o.GetType(), true);
        ILGenerator IL = Read.GetILGenerator();
        IL.Emit(OpCodes.Ldarg_0);
        IL.Emit(OpCodes.Castclass, o.GetType());
        IL.Emit(OpCodes.Ldfld, o.GetType().GetField(sName, Any));
        IL.Emit(OpCodes.Ret);
        return (IntPtr)Read.Invoke(null, new object[] { o });
    }

    public static object Call(object o, string sName, params object[] Args)
    {
        try
        {
            return o.GetType().GetMethod(sName, Any).Invoke(o, Args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    /// <summary>
    /// The main form as Main builds it, shown.
    /// </summary>
    public static CMainForm Start()
    {
        CMainForm Form = new CMainForm(null);
        Form.Show();
        Application.DoEvents();
        return Form;
    }

    /// <summary>
    /// LoadWorld as File > Open calls it; the render loop it starts runs one pass and stops.
    /// </summary>
    public static void Load(CMainForm Form, string sFile)
    {
        CEngine Engine = Get<CEngine>(Form, "Engine");
        Form.BeginInvoke(new MethodInvoker(Engine.ExitRenderLoop));
        Call(Form, "LoadWorld", sFile);
    }

    public static string Console(CMainForm Form)
    {
        return Get<CRichTextBox>(Form, "txtConsole").Text;
    }

    public static string Temp(string sName, string sText)
    {
        string sFile = Path.Combine(Path.GetTempPath(), "mapviewer-" + Guid.NewGuid().ToString("N") + "-" + sName);
        File.WriteAllText(sFile, sText);
        return sFile;
    }

    /// <summary>
    /// One brush line per face of the box, each plane's points written so that
    /// (p1 - p2) x (p3 - p2) points out of the box.
    /// </summary>
    public static string Box(float X0, float Y0, float Z0, float X1, float Y1, float Z1, string sTexture)
    {
        StringBuilder Brush = new StringBuilder("{\n");
        string sFace = "( {0} ) ( {1} ) ( {2} ) " + sTexture + " [ 1 0 0 0 ] [ 0 -1 0 0 ] 0 1 1\n";
        string[] Corner = new string[8];

        for (int I = 0; I < 8; I++)
            Corner[I] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", (I & 1) != 0 ? X1 : X0, (I & 2) != 0 ? Y1 : Y0, (I & 4) != 0 ? Z1 : Z0);

        // p1, p2, p3 as corner indices: -X, +X, -Y, +Y, -Z, +Z.
        int[] Faces = { 4, 0, 2, 3, 1, 5, 1, 0, 4, 6, 2, 3, 2, 0, 1, 5, 4, 6 };

        for (int I = 0; I < 18; I += 3)
            Brush.AppendFormat(sFace, Corner[Faces[I]], Corner[Faces[I + 1]], Corner[Faces[I + 2]]);

        return Brush.Append("}\n").ToString();
    }
}
