/// <summary>
/// Holds one texture's name, GL ID, size and loaded flag; starts unloaded, ID 0, 1×1.
/// </summary>
internal class Texture
{
    public Texture(string TextureName) { this.Loaded = false; this.ID = 0; this.Width = 1; this.Height = 1; this.TextureName = TextureName; }
    public bool Loaded;
    public uint ID;

    public uint Width;
    public uint Height;

    public string TextureName;
}
