using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Globalization;

partial class CMAPLoader
{
    /// <summary>
    /// Line counter reported in load errors; reset to 0 at the start of each LoadMAPFile call.
    /// </summary>
    int iLine;
    CConfig Config;
    CRichTextBox txtConsole;

    /// <summary>
    /// Collects parsed faces in the order they are added.
    /// </summary>
    private class CMAPFaceManager
    {
        ArrayList MAPFaces;

        public CMAPFaceManager()
        {
            MAPFaces = new ArrayList();
        }

        public void AddMAPFace(CMAPFace MAPFace)
        {
            MAPFaces.Add(MAPFace);
        }

        public ArrayList GetMAPFaces()
        {
            return MAPFaces;
        }
    }

    /// <summary>
    /// One face as read from the map file: three points on its plane, a texture name, the U and V
    /// texture axes, and a shift and scale.
    /// </summary>
    private class CMAPFace
    {
        public Vector V1;
        public Vector V2;
        public Vector V3;
        public String Texture;
        public Vector AxisU;
        public Vector AxisV;
        public Vertex2f Shift;
        public Vertex2f Scale;
    }

    private class CPlane
    {
        public Vector Normal;
        public float Distance;

        public CPlane(Vector Normal, float Distance)
        {
            this.Normal = Normal;
            this.Distance = Distance;
        }
    }

    /// <summary>
    /// Texture names the loader treats as special; the matching draw option is
    /// Config.bDrawSpecialTextures.
    /// </summary>
    static string[] SpecialTextures = new string[] { "null", "aaatrigger", "origin", "sky", "clip", "hint", "skip" };

    public CMAPLoader(CConfig Config, CRichTextBox txtConsole)
    {
        this.Config = Config;
        this.txtConsole = txtConsole;
    }

    /// <summary>
    /// Returns false if the file cannot be opened, if a line or an entity fails to parse, or if no
    /// entity was added to World at all.
    /// </summary>
    public bool LoadMAPFile(String sFile, CWorld World, CTextureManager TextureManager)
    {
        StreamReader Input = null;
        String sLine;
        CEntity Entity;
        int i;

        iLine = 0;

        txtConsole.Print("Loading " + sFile + "...", Color.Green);
        try
        {
            Input = File.OpenText(sFile);
        }
        catch (Exception e)
        {
            txtConsole.Print("Error loading " + sFile + ": " + e.Message + "\n", Color.Red);
            return false;
        }

        try
        {
            while ((sLine = Input.ReadLine()) != null)
            {
                sLine = sLine.Trim();
                // A result of 0 means skip the line and 1 means an entity starts here; any other
                // value stops the load with the current line number.
                i = ProcessLine(sLine);

                switch (i)
                {
                    case 0:
                        break;

                    case 1:
                        Entity = new CEntity(Config);
                        // ReadEntity reads the rest of the entity from the same reader, so the
                        // outer loop continues after that entity's lines.
                        if (!ReadEntity(Input, Entity, TextureManager))
                        {
                            txtConsole.Print("Error loading " + sFile + " on line " + iLine.ToString() + "." + "\n", Color.Red);
                            Input.Close();
                            return false;
                        }
                        World.AddEntity(Entity);
                        break;

                    default:
                        txtConsole.Print("Error loading " + sFile + " on line " + iLine.ToString() + "." + "\n", Color.Red);
                        Input.Close();
                        return false;
                }
            }
        }
        catch(Exception e)
        {
            txtConsole.Print("Error loading " + sFile + ": " + e.Message + "\n", Color.Red);
            Input.Close();
            return false;
        }

        Input.Close();
        // An empty file or a file with no entities reports failure even though no error was
        // printed.
        return World.GetEntities().Count != 0;
    }
    /// <summary>
    /// Counts the line; 0 for a blank line or a comment, 1 for the { that starts an entity, -1 for
    /// anything else.
    /// </summary>
    private int ProcessLine(String sLine)
    {
        iLine++;

        if (sLine.Length == 0 || sLine.StartsWith("//"))
            return 0;

        return sLine == "{" ? 1 : -1;
    }

    /// <summary>
    /// The next line that is not blank or a comment, trimmed, counting every line read; null at the
    /// end of the file.
    /// </summary>
    private String ReadLine(StreamReader Input)
    {
        String sLine;

        while ((sLine = Input.ReadLine()) != null)
        {
            iLine++;
            sLine = sLine.Trim();

            if (sLine.Length != 0 && !sLine.StartsWith("//"))
                return sLine;
        }

        return null;
    }

    /// <summary>
    /// Reads the rest of an entity after its {: "key" "value" lines, { ... } brushes and the
    /// closing }. False for a malformed line or a file that ends inside the entity.
    /// </summary>
    private bool ReadEntity(StreamReader Input, CEntity Entity, CTextureManager TextureManager)
    {
        String sLine;

        while ((sLine = ReadLine(Input)) != null)
        {
            if (sLine == "}")
                return true;

            if (sLine == "{")
            {
                if (!ReadBrush(Input, Entity, TextureManager))
                    return false;

                continue;
            }

            // "key" "value" splits on its quotes into: "", key, " ", value, "".
            String[] Parts = sLine.Split('"');

            if (Parts.Length != 5 || Parts[0].Length != 0 || Parts[2].Trim().Length != 0 || Parts[4].Length != 0)
                return false;

            Entity.AddArgVal(new CArgVal(Parts[1], Parts[3]));
        }

        return false;
    }

    /// <summary>
    /// Reads the face lines of one brush up to its }, and adds the brush built from them.
    /// </summary>
    private bool ReadBrush(StreamReader Input, CEntity Entity, CTextureManager TextureManager)
    {
        CMAPFaceManager MAPFaceManager = new CMAPFaceManager();
        String sLine;

        while ((sLine = ReadLine(Input)) != null)
        {
            if (sLine == "}")
            {
                Entity.AddBrush(BuildBrush(MAPFaceManager, TextureManager));
                return true;
            }

            CMAPFace MAPFace = ReadFace(sLine);

            if (MAPFace == null)
                return false;

            MAPFaceManager.AddMAPFace(MAPFace);
        }

        return false;
    }

    /// <summary>
    /// ( x y z ) ( x y z ) ( x y z ) TEXTURE [ Ux Uy Uz Ushift ] [ Vx Vy Vz Vshift ] rotation Uscale
    /// Vscale; null when the line is not of that form.
    /// </summary>
    private CMAPFace ReadFace(String sLine)
    {
        String[] Tokens = sLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        float[] Numbers = new float[24];
        String sForm = "( # # # ) ( # # # ) ( # # # ) T [ # # # # ] [ # # # # ] # # #";
        String[] Form = sForm.Split(' ');
        int iNumber = 0;

        if (Tokens.Length != Form.Length)
            return null;

        for (int i = 0; i < Form.Length; i++)
        {
            if (Form[i] == "#")
            {
                if (!float.TryParse(Tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out Numbers[iNumber++]))
                    return null;
            }
            else if (Form[i] != "T" && Form[i] != Tokens[i])
                return null;
        }

        CMAPFace MAPFace = new CMAPFace();
        MAPFace.V1 = new Vector(Numbers[0], Numbers[1], Numbers[2]);
        MAPFace.V2 = new Vector(Numbers[3], Numbers[4], Numbers[5]);
        MAPFace.V3 = new Vector(Numbers[6], Numbers[7], Numbers[8]);
        MAPFace.Texture = Tokens[15];
        MAPFace.AxisU = new Vector(Numbers[9], Numbers[10], Numbers[11]);
        MAPFace.Shift.X = Numbers[12];
        MAPFace.AxisV = new Vector(Numbers[13], Numbers[14], Numbers[15]);
        MAPFace.Shift.Y = Numbers[16];
        MAPFace.Scale.X = Numbers[18];
        MAPFace.Scale.Y = Numbers[19];
        return MAPFace;
    }

    /// <summary>
    /// Each face's polygon is every point where its plane meets two others of the brush, inside the
    /// world and on or behind every plane; its points are ordered about the face normal and wound
    /// the same way as seen from the brush's centre. Faces with fewer than three points are dropped.
    /// </summary>
    private CBrush BuildBrush(CMAPFaceManager MAPFaceManager, CTextureManager TextureManager)
    {
        ArrayList MAPFaces = MAPFaceManager.GetMAPFaces();
        CPlane[] Planes = new CPlane[MAPFaces.Count];
        ArrayList[] Points = new ArrayList[MAPFaces.Count];
        ArrayList AllPoints = new ArrayList();
        int i, j, k;

        for (i = 0; i < MAPFaces.Count; i++)
        {
            CMAPFace MAPFace = (CMAPFace)MAPFaces[i];
            // (V1 - V2) x (V3 - V2) points out of the brush.
            Vector Normal = VectorMath.CalculateNormal(MAPFace.V3, MAPFace.V2, MAPFace.V1);
            Planes[i] = new CPlane(Normal, Normal.Dot(MAPFace.V1));
            Points[i] = new ArrayList();
        }

        for (i = 0; i < Planes.Length; i++)
        {
            for (j = i + 1; j < Planes.Length; j++)
            {
                for (k = j + 1; k < Planes.Length; k++)
                {
                    Vector Point = Intersect(Planes[i], Planes[j], Planes[k]);

                    if ((object)Point == null || !VectorMath.PointInWorld(Point) || !PointInBrush(Planes, Point))
                        continue;

                    foreach (int f in new int[] { i, j, k })
                    {
                        if (!VectorMath.PointInVectors(Points[f], Point))
                            Points[f].Add(Point);
                    }

                    AllPoints.Add(Point);
                }
            }
        }

        CBrush Brush = new CBrush(Config);

        if (AllPoints.Count == 0)
            return Brush;

        Vector Centre = VectorMath.MakeOrigin(AllPoints);

        for (i = 0; i < MAPFaces.Count; i++)
        {
            if (Points[i].Count < 3)
                continue;

            CMAPFace MAPFace = (CMAPFace)MAPFaces[i];

            VectorMath.SortVectors(Points[i], Planes[i].Normal);
            VectorMath.ArrangeCCW(Centre, Points[i]);

            CFace Face = new CFace(Config, Points[i], Planes[i].Normal, TextureManager.AddTexture(MAPFace.Texture), MAPFace.AxisU, MAPFace.AxisV, MAPFace.Shift, MAPFace.Scale);
            Face.SetSpecialTexture(Array.IndexOf(SpecialTextures, MAPFace.Texture.ToLower()) >= 0);
            Brush.AddFace(Face);
        }

        return Brush;
    }

    /// <summary>
    /// The point on all three planes, or null when two of them are parallel.
    /// </summary>
    private static Vector Intersect(CPlane P1, CPlane P2, CPlane P3)
    {
        Vector N23 = P2.Normal.Cross(P3.Normal);
        float fDenominator = P1.Normal.Dot(N23);

        if (Math.Abs(fDenominator) < 0.0001f)
            return null;

        return (N23 * P1.Distance + P3.Normal.Cross(P1.Normal) * P2.Distance + P1.Normal.Cross(P2.Normal) * P3.Distance) * (1.0f / fDenominator);
    }

    private static bool PointInBrush(CPlane[] Planes, Vector Point)
    {
        foreach (CPlane Plane in Planes)
        {
            if (Plane.Normal.Dot(Point) - Plane.Distance > 0.01f)
                return false;
        }

        return true;
    }
}
