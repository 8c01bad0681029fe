/*
 * Writes WAD3 files byte by byte, loads maps that name them, and checks the GL textures made, the
 * faces' texture coordinates, the filter menu's effect, the overlay colour, WAD lookup under the
 * Half-Life path and refusal of another magic. GL state is read back from libGL while the engine's
 * context is current.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

public class TextureTests
{
    [DllImport("libGL.so.1")]
    static extern unsafe void glGetTexParameteriv(uint target, uint name, int* value);

    [DllImport("libGL.so.1")]
    static extern unsafe void glReadPixels(int x, int y, int width, int height, uint format, uint type, byte* pixels);

    /// <summary>
    /// A WAD3 of mip textures, each a checker of palette colours 0 and 1.
    /// </summary>
    static string WAD(string sMagic, params object[] Textures)
    {
        MemoryStream Lumps = new MemoryStream();
        BinaryWriter Directory = new BinaryWriter(new MemoryStream());

        for (int I = 0; I < Textures.Length; I += 3)
        {
            string sName = (string)Textures[I];
            int iWidth = (int)Textures[I + 1], iHeight = (int)Textures[I + 2], iSize = iWidth * iHeight;
            BinaryWriter Lump = new BinaryWriter(new MemoryStream());
            byte[] Name = new byte[16];
            System.Text.Encoding.ASCII.GetBytes(sName, 0, sName.Length, Name, 0);

            Lump.Write(Name);
            Lump.Write(iWidth);
            Lump.Write(iHeight);
            // The 40-byte lump header (16 name, 4 width, 4 height, four 4-byte offsets) is
            // followed by four mip levels, each a quarter of the one before; for 16x32, iSize is
            // 512 and the offsets are 40, 552, 680 and 712.
            foreach (int iOffset in new int[] { 40, 40 + iSize, 40 + iSize * 5 / 4, 40 + iSize * 21 / 16 })
                Lump.Write(iOffset);
            // iSize * 85 / 64 covers all four levels, 680 bytes for 16x32; the index runs on
            // through the smaller levels with the full width, giving 4x4 squares alternating
            // between colours 0 and 1 in the first level.
            for (int J = 0; J < iSize * 85 / 64; J++)
                Lump.Write((byte)((J % iWidth / 4 + J / iWidth / 4) % 2));
            // The palette declares 256 entries: colours 0 and 1 are set and the other 254 are left
            // zero.
            Lump.Write((short)256);
            Lump.Write(new byte[] { 200, 50, 10, 10, 20, 250 });
            Lump.Write(new byte[254 * 3]);

            // Each directory entry gives the lump's file offset, past the 12-byte header and the
            // lumps before it, its size twice, four more bytes and the 16-byte name.
            Directory.Write(12 + (int)Lumps.Length);
            Directory.Write((int)Lump.BaseStream.Length);
            Directory.Write((int)Lump.BaseStream.Length);
            Directory.Write(new byte[] { 0x43, 0, 0, 0 });
            Directory.Write(Name);
            ((MemoryStream)Lump.BaseStream).WriteTo(Lumps);
        }

        string sFile = H.Temp("t.wad", "");
        BinaryWriter WAD = new BinaryWriter(File.Create(sFile));
        WAD.Write(System.Text.Encoding.ASCII.GetBytes(sMagic));
        // The header holds the magic, the texture count and the directory's offset, which comes
        // after all the lumps.
        WAD.Write(Textures.Length / 3);
        WAD.Write(12 + (int)Lumps.Length);
        Lumps.WriteTo(WAD.BaseStream);
        ((MemoryStream)Directory.BaseStream).WriteTo(WAD.BaseStream);
        WAD.Close();
        return sFile;
    }

    static string Map(string sWAD)
    {
        // The first box's faces get texture offsets 8 and 4 and scales 2 and 0.5; the second box
        // uses a name that no WAD holds.
        return "{\n\"classname\" \"worldspawn\"\n\"wad\" \"" + sWAD + "\"\n" + H.Box(0, 0, 0, 64, 64, 64, "Crate").Replace("[ 1 0 0 0 ] [ 0 -1 0 0 ] 0 1 1", "[ 1 0 0 8 ] [ 0 -1 0 4 ] 0 2 0.5") + H.Box(0, 0, 128, 64, 64, 192, "MISSING") + "}\n";
    }

    [Fact]
    public unsafe void LoadsTheMapsTexturesFromItsWAD()
    {
        CMainForm Form = H.Start();
        CEngine Engine = H.Get<CEngine>(Form, "Engine");

        // FLOOR comes first with the swapped size, so a 16 by 32 result shows the lump was chosen
        // by name; Crate in the map matches CRATE in the WAD.
        H.Load(Form, H.Temp("t.map", Map(WAD("WAD3", "FLOOR", 32, 16, "CRATE", 16, 32))));

        CTextureManager TextureManager = H.Get<CTextureManager>(Engine, "TextureManager");
        Texture Crate = TextureManager.GetTexture(0), Missing = TextureManager.GetTexture(1);
        Assert.True(Crate.Loaded && Crate.ID != 0 && Crate.Width == 16 && Crate.Height == 32);
        Assert.True(!Missing.Loaded && Missing.ID == 0);
        Assert.Contains("Texture missing not found.", H.Console(Form));

        CFace Face = (CFace)((CBrush)((CEntity)H.Get<CWorld>(Engine, "World").GetEntities()[0]).GetBrushes()[0]).GetFaces()[0];
        Assert.Equal(Crate.ID, H.Get<uint>(Face, "iID"));
        Vertex2f* TexCoords = (Vertex2f*)H.Address(Face, "TexCoords");
        for (int I = 0; I < Face.GetVertexCount(); I++)
        {
            // For x = 64: (64 / 2 + 8) / 16 = 2.5, that is the coordinate divided by the scale,
            // the offset added, then divided by the texture's size.
            Assert.Equal((Face.GetVertices()[I].X / 2 + 8) / 16, TexCoords[I].X, 4);
            Assert.Equal((-Face.GetVertices()[I].Y / 0.5f + 4) / 32, TexCoords[I].Y, 4);
        }

        // A filter item reaches the textures already loaded.
        H.Get<MenuItem>(Form, "cmdNearest").PerformClick();
        H.Call(Engine, "MakeCurrent");
        Win32.glBindTexture(Win32.GL_TEXTURE_2D, Crate.ID);
        // The query needs the engine's context current and the crate's texture bound.
        int iFilter;
        glGetTexParameteriv(Win32.GL_TEXTURE_2D, Win32.GL_TEXTURE_MIN_FILTER, &iFilter);
        H.Call(Engine, "MakeNotCurrent");
        Assert.Equal(Win32.GL_NEAREST, iFilter);
        Assert.False(H.Get<MenuItem>(Form, "cmdMipTrilinear").Checked);

        H.Call(Form, "Exit");
    }

    [Fact]
    public unsafe void DrawsTheOverlayInTheForeColourOverATexture()
    {
        CMainForm Form = H.Start();
        CEngine Engine = H.Get<CEngine>(Form, "Engine");
        H.Load(Form, H.Temp("t.map", "{\n\"classname\" \"worldspawn\"\n\"wad\" \"" + WAD("WAD3", "CRATE", 16, 16) + "\"\n" + H.Box(256, -32, -32, 320, 32, 32, "CRATE") + "}\n"));

        // The crate's texture is the last one bound before the overlay.
        Engine.Paint();
        int iHeight = H.Get<PictureBox>(Form, "pic3D").ClientSize.Height;
        byte[] Pixels = new byte[60 * 16 * 3];
        H.Call(Engine, "MakeCurrent");
        fixed (byte* pPixels = Pixels)
            glReadPixels(4, iHeight - 16, 60, 16, Win32.GL_RGB, Win32.GL_UNSIGNED_BYTE, pPixels);
        H.Call(Engine, "MakeNotCurrent");

        bool bWhite = false;
        for (int I = 0; I < Pixels.Length; I += 3)
            bWhite |= Pixels[I] == 255 && Pixels[I + 1] == 255 && Pixels[I + 2] == 255;
        Assert.True(bWhite);
        H.Call(Form, "Exit");
    }

    [Fact]
    public void FindsTheWADUnderTheHalfLifePath()
    {
        CMainForm Form = H.Start();
        string sWAD = WAD("WAD3", "CRATE", 16, 16);
        // sRoot is the temp directory's parent, and the map names the WAD as \sierra\half-life
        // followed by the temp directory's name, with backslashes; the test expects it found under
        // sHalfLifePath, and the missing entry after the semicolon reported without stopping the
        // first.
        string sRoot = Path.GetDirectoryName(Path.GetDirectoryName(sWAD));
        H.Get<CConfig>(Form, "Config").sHalfLifePath = sRoot;

        H.Load(Form, H.Temp("t.map", Map("\\sierra\\half-life\\" + Path.GetFileName(Path.GetDirectoryName(sWAD)) + "\\" + Path.GetFileName(sWAD) + ";\\nothere\\x.wad")));

        Assert.True(H.Get<CTextureManager>(H.Get<CEngine>(Form, "Engine"), "TextureManager").GetTexture(0).Loaded);
        Assert.Contains("Error loading WAD \\nothere\\x.wad.", H.Console(Form));
        H.Call(Form, "Exit");
    }

    [Fact]
    public void RejectsAFileThatIsNotWAD3()
    {
        CConfig Config = new CConfig();
        // The same layout with the magic WAD2 is refused.
        Assert.False(CWADLoader.LoadWAD(WAD("WAD2", "CRATE", 16, 16), new CTextureManager(Config, new CRichTextBox())));
    }
}
