/// <summary>
/// Holds every viewer setting in one object, starting from the defaults set in its constructor. The
/// main form passes the same instance to the loaders and engine, and its menu handlers write render
/// mode, texture filter and toggles straight into it, while the recent-file limit bounds the menu
/// list.
/// </summary>
enum FogMode
{
    Exp,
    Exp2,
    Linear
}

enum RenderMode
{
    Textured,
    Solid,
    WireFrame,
    Points
}

enum TextureFilter
{
    Nearest,
    Linear,
    MipNearest,
    MipLinear,
    MipBilinear,
    MipTrilinear,
    MipIsotropic,
    MipAnisotropic
}

class CConfig
{
    public CConfig()
    {
        // Caps the recent-file menu; UpdateRecentFiles drops the oldest entries past this count.
        iRecentMAPCount = 8;

        bColorBits = 32;
        bDepthBits = 24;

        cBackColor = new Color4f(0.0f, 0.0f, 0.0f, 1.0f);
        cForeColor = new Color4f(1.0f, 1.0f, 1.0f, 1.0f);
        cHighlightColor = new Color4f(1.0f, 0.0f, 0.0f, 1.0f);
        cOutlineColor = new Color4f(1.0f, 1.0f, 0.0f, 1.0f);

        fFrustumFieldOfView = 90.0f;
        fFrustumZNear = 4.0f;
        fFrustumZFar = 32768.0f;

        bFog = false;
        // Fog starts out the same colour as the background.
        cFogColor = cBackColor;
        fFogDensity = 0.0005f;
        fFogStart = 512.0f;
        fFogEnd = 4096.0f;
        eFogMode = FogMode.Linear;

        bInvertCamera = false;
        fCameraSpeed = 0.5f;
        fCameraBoost = 4.0f;

        bDrawSpecialTextures = false;
        bDrawSelection = true;
        bDrawPointFile = true;
        bOutlineScene = false;
        bLightScene = false;

        eRenderMode = RenderMode.Textured;
        eTextureFilter = TextureFilter.MipTrilinear;

        // Read from the application's config file; this is null when the key is absent.
        sHalfLifePath = System.Configuration.ConfigurationManager.AppSettings["HalfLifePath"];
    }

    public int iRecentMAPCount;

    public byte bColorBits;
    public byte bDepthBits;

    public Color4f cBackColor;
    public Color4f cForeColor;
    public Color4f cHighlightColor;
    public Color4f cOutlineColor;

    public float fFrustumFieldOfView;
    public float fFrustumZNear;
    public float fFrustumZFar;

    public bool bFog;
    public Color4f cFogColor;
    public float fFogDensity;
    public float fFogStart;
    public float fFogEnd;
    public FogMode eFogMode;

    public bool bInvertCamera;
    public float fCameraSpeed;
    public float fCameraBoost;

    public bool bDrawSpecialTextures;
    public bool bDrawSelection;
    public bool bDrawPointFile;
    public bool bOutlineScene;
    public bool bLightScene;

    public RenderMode eRenderMode;

    public TextureFilter eTextureFilter;

    public string sHalfLifePath;
}
