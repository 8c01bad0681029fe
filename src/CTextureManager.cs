using System;
using System.Collections;

internal class CTextureManager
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

  private CConfig Config;
  private CRichTextBox txtConsole;

  private ArrayList Textures;
}
