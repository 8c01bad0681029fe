using System;
using System.Collections;
using System.Drawing;
using System.IO;

internal unsafe class CTextureManager
{
  public CTextureManager(CConfig Config, CRichTextBox txtConsole)
  {
    this.Config = Config;
    this.txtConsole = txtConsole;

    Textures = new ArrayList();
  }

  /// <summary>
  /// Names are lowercased so lookups ignore case; a repeated name returns the existing index
  /// without adding a texture.
  /// </summary>
  public int AddTexture(string TextureName)
  {
    TextureName = TextureName.ToLower();

    for (int I = 0; I < Textures.Count; I++)
    {
      if (((Texture)Textures[I]).TextureName.Equals(TextureName))
        return I;
    }

    // Indices are positions in the list and stay stable only while entries are never removed.
    Textures.Add(new Texture(TextureName));
    return Textures.Count - 1;
  }

  public ArrayList GetTextures()
  {
    return Textures;
  }

  public Texture GetTexture(int iIndex)
  {
    return (Texture)Textures[iIndex];
  }

  public uint GetID(int iIndex)
  {
    return ((Texture)Textures[iIndex]).ID;
  }

  public uint GetWidth(int iIndex)
  {
    return ((Texture)Textures[iIndex]).Width;
  }

  public uint GetHeight(int iIndex)
  {
    return ((Texture)Textures[iIndex]).Height;
  }

  /// <summary>
  /// Loads the textures the faces registered from the WADs the worldspawn entity names; the GL
  /// context must be current. A WAD or texture that is not found is reported and skipped.
  /// </summary>
  public void LoadTextures(CWorld World)
  {
    string sWADs = null;

    for (int I = 0; I < World.GetEntities().Count && sWADs == null; I++)
    {
      CEntity Entity = (CEntity)World.GetEntities()[I];

      if (Entity.GetName() == "worldspawn")
        sWADs = Entity.GetValue("wad");
    }

    if (sWADs != null)
    {
      foreach (string sWAD in sWADs.Split(';'))
      {
        if (sWAD.Length == 0)
          continue;

        string sFile = FindWAD(sWAD);

        if (sFile == null || !CWADLoader.LoadWAD(sFile, this))
          txtConsole.Print("Error loading WAD " + sWAD + ".\n", Color.Red);
      }
    }

    for (int I = 0; I < Textures.Count; I++)
    {
      if (!((Texture)Textures[I]).Loaded)
        txtConsole.Print("Texture " + ((Texture)Textures[I]).TextureName + " not found.\n", Color.Red);
    }
  }

  /// <summary>
  /// The WAD at its path as written, else its last folder and file name under the Half-Life path
  /// (\sierra\half-life\valve\halflife.wad as HalfLifePath/valve/halflife.wad); null when neither
  /// exists.
  /// </summary>
  private string FindWAD(string sWAD)
  {
    if (File.Exists(sWAD))
      return sWAD;

    string[] Parts = sWAD.Split('\\', '/');

    if (Config.sHalfLifePath == null || Parts.Length < 2)
      return null;

    string sFile = Path.Combine(Config.sHalfLifePath, Parts[Parts.Length - 2], Parts[Parts.Length - 1]);
    return File.Exists(sFile) ? sFile : null;
  }

  /// <summary>
  /// Makes a GL texture of a WAD mip texture if a face uses its name and it is not loaded yet:
  /// the full-size image's palette indices turned into RGB through the palette after the fourth
  /// level.
  /// </summary>
  public void LoadTexture(string sName, byte* pMipTexture)
  {
    sName = sName.ToLower();

    for (int I = 0; I < Textures.Count; I++)
    {
      Texture Texture = (Texture)Textures[I];

      if (Texture.Loaded || !Texture.TextureName.Equals(sName))
        continue;

      uint iWidth = *(uint*)(pMipTexture + 16);
      uint iHeight = *(uint*)(pMipTexture + 20);
      byte* pIndices = pMipTexture + *(uint*)(pMipTexture + 24);
      byte* pPalette = pMipTexture + *(uint*)(pMipTexture + 36) + (iWidth / 8) * (iHeight / 8) + 2;
      byte[] Pixels = new byte[iWidth * iHeight * 3];

      for (int J = 0; J < iWidth * iHeight; J++)
      {
        Pixels[J * 3] = pPalette[pIndices[J] * 3];
        Pixels[J * 3 + 1] = pPalette[pIndices[J] * 3 + 1];
        Pixels[J * 3 + 2] = pPalette[pIndices[J] * 3 + 2];
      }

      uint iID;
      Win32.glGenTextures(1, &iID);
      Win32.glBindTexture(Win32.GL_TEXTURE_2D, iID);

      fixed (byte* pPixels = Pixels)
        Win32.gluBuild2DMipmaps(Win32.GL_TEXTURE_2D, 3, (int)iWidth, (int)iHeight, Win32.GL_RGB, Win32.GL_UNSIGNED_BYTE, pPixels);

      ApplyTextureFilter();

      Texture.ID = iID;
      Texture.Width = iWidth;
      Texture.Height = iHeight;
      Texture.Loaded = true;
    }
  }

  public void DestroyTextures()
  {
    for (int I = 0; I < Textures.Count; I++)
    {
      Texture Texture = (Texture)Textures[I];

      if (Texture.Loaded)
      {
        uint iID = Texture.ID;
        Win32.glDeleteTextures(1, &iID);
        Texture.ID = 0;
        Texture.Loaded = false;
      }
    }
  }

  public void UpdateTextureFilter()
  {
    for (int I = 0; I < Textures.Count; I++)
    {
      if (((Texture)Textures[I]).Loaded)
      {
        Win32.glBindTexture(Win32.GL_TEXTURE_2D, ((Texture)Textures[I]).ID);
        ApplyTextureFilter();
      }
    }
  }

  /// <summary>
  /// Config's filter on the bound texture; the isotropic and anisotropic filters set the
  /// anisotropy only where the driver names GL_EXT_texture_filter_anisotropic.
  /// </summary>
  private void ApplyTextureFilter()
  {
    int iMin, iMag;

    switch (Config.eTextureFilter)
    {
      case TextureFilter.Nearest: iMin = Win32.GL_NEAREST; iMag = Win32.GL_NEAREST; break;
      case TextureFilter.Linear: iMin = Win32.GL_LINEAR; iMag = Win32.GL_LINEAR; break;
      case TextureFilter.MipNearest: iMin = Win32.GL_NEAREST_MIPMAP_NEAREST; iMag = Win32.GL_NEAREST; break;
      case TextureFilter.MipLinear: iMin = Win32.GL_NEAREST_MIPMAP_LINEAR; iMag = Win32.GL_NEAREST; break;
      case TextureFilter.MipBilinear: iMin = Win32.GL_LINEAR_MIPMAP_NEAREST; iMag = Win32.GL_LINEAR; break;
      default: iMin = Win32.GL_LINEAR_MIPMAP_LINEAR; iMag = Win32.GL_LINEAR; break;
    }

    Win32.glTexParameteri(Win32.GL_TEXTURE_2D, Win32.GL_TEXTURE_MIN_FILTER, iMin);
    Win32.glTexParameteri(Win32.GL_TEXTURE_2D, Win32.GL_TEXTURE_MAG_FILTER, iMag);

    if ((Config.eTextureFilter == TextureFilter.MipIsotropic || Config.eTextureFilter == TextureFilter.MipAnisotropic) && IsExtensionSupported("GL_EXT_texture_filter_anisotropic"))
    {
      float fAnisotropy = 1;

      if (Config.eTextureFilter == TextureFilter.MipAnisotropic)
        Win32.glGetFloatv(Win32.GL_MAX_TEXTURE_MAX_ANISOTROPY_EXT, &fAnisotropy);

      Win32.glTexParameteri(Win32.GL_TEXTURE_2D, Win32.GL_TEXTURE_MAX_ANISOTROPY_EXT, (int)fAnisotropy);
    }
  }

  /// <summary>
  /// True when the space-separated GL_EXTENSIONS string holds sExtension as a whole word.
  /// </summary>
  private static bool IsExtensionSupported(string sExtension)
  {
    sbyte* pExtensions = (sbyte*)Win32.glGetString(Win32.GL_EXTENSIONS);
    sbyte* pEnd = pExtensions + Win32.strlen(pExtensions);
    IntPtr hName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sExtension);
    IntPtr hSpace = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(" ");
    bool bFound = false;

    while (pExtensions < pEnd && !bFound)
    {
      uint iLength = Win32.strcspn(pExtensions, (sbyte*)hSpace.ToPointer());
      bFound = iLength == sExtension.Length && Win32.strncmp(pExtensions, (sbyte*)hName.ToPointer(), iLength) == 0;
      pExtensions += iLength + 1;
    }

    System.Runtime.InteropServices.Marshal.FreeHGlobal(hName);
    System.Runtime.InteropServices.Marshal.FreeHGlobal(hSpace);
    return bFound;
  }

  private CConfig Config;
  private CRichTextBox txtConsole;

  private ArrayList Textures;
}
