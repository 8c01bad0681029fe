/*
 * Reads a text file of points, each written as three numbers on its own line, into a CPointFile
 * for the engine to draw. The whole file is read up front, so nothing needs closing when a later
 * line fails. Any bad line aborts the load and reports its line number on the console.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;

class CPTSLoader
{
    CConfig Config;
    CRichTextBox txtConsole;

    public CPTSLoader(CConfig Config, CRichTextBox txtConsole)
    {
        this.Config = Config;
        this.txtConsole = txtConsole;
    }

    /// <summary>
    /// Reads a point file, one "x y z" point a line. PointFile is set only when every line is a
    /// point and there is at least one.
    /// </summary>
    public unsafe bool LoadPTSFile(string sFileName, ref CPointFile PointFile)
    {
        ArrayList Points = new ArrayList();
        string[] Lines;
        // Reused for every line as the TryParse output targets.
        float[] XYZ = new float[3];

        txtConsole.Print("Loading " + sFileName + "...", Color.Green);
        try
        {
            Lines = File.ReadAllLines(sFileName);
        }
        catch (Exception e)
        {
            txtConsole.Print("Error loading " + sFileName + ": " + e.Message + "\n", Color.Red);
            return false;
        }

        for (int i = 0; i < Lines.Length; i++)
        {
            string[] Numbers = Lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // Blank or whitespace-only lines are skipped, but they still count toward the line
            // number reported in errors.
            if (Numbers.Length == 0)
                continue;

            // Needs exactly three tokens. The invariant culture makes "1.5" parse the same under
            // any locale; a fourth token fails the line.
            if (Numbers.Length != 3 || !float.TryParse(Numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out XYZ[0]) || !float.TryParse(Numbers[1], NumberStyles.Float, CultureInfo.InvariantCulture, out XYZ[1]) || !float.TryParse(Numbers[2], NumberStyles.Float, CultureInfo.InvariantCulture, out XYZ[2]))
            {
                // Adds one because the index counts from zero.
                txtConsole.Print("Error loading " + sFileName + " on line " + (i + 1).ToString() + "." + "\n", Color.Red);
                return false;
            }

            Points.Add(new Vector(XYZ[0], XYZ[1], XYZ[2]));
        }

        if (Points.Count == 0)
        {
            txtConsole.Print("Error loading " + sFileName + ": no points.\n", Color.Red);
            return false;
        }

        // The buffer is sized by Points.Count, which also bounds the loop that writes through the
        // pointer; this pointer is why the method is unsafe.
        PointFile = new CPointFile(Config, Points.Count);
        Vertex3f* Vertices = PointFile.GetVertices();

        for (int i = 0; i < Points.Count; i++)
        {
            Vertices[i].X = ((Vector)Points[i]).X;
            Vertices[i].Y = ((Vector)Points[i]).Y;
            Vertices[i].Z = ((Vector)Points[i]).Z;
        }

        txtConsole.Print(" " + Points.Count.ToString() + " points.\n", Color.Green);
        return true;
    }
}
