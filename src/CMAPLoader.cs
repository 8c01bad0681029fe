using System;
using System.Collections;
using System.IO;
using System.Drawing;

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
        }

        Input.Close();
        // An empty file or a file with no entities reports failure even though no error was
        // printed.
        return World.GetEntities().Count != 0;
    }
}
