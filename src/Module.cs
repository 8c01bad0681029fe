/*
 * Declares the Win32, GDI, WGL, GLU, OpenGL and C runtime entry points and constants, all called
 * through raw pointers, plus helpers that read and write a CFrustum by byte offset. The frustum
 * helpers share one struct. InitFrustum sets its aspect and size, CalculateFrustum fills its 24
 * plane floats from the current GL matrices, and BoxInFrustum tests boxes against those planes. So
 * CalculateFrustum must run after the frame's projection and modelview are set and before any box
 * test. The culling counter at the struct's end is cleared and bumped by ResetCounter and
 * IncrementCounter.
 */
using System.Runtime.InteropServices;

internal class Win32
{
    // Windows and OpenGL constants
    public const uint GL_COLOR_BUFFER_BIT = 0x4000, GL_DEPTH_BUFFER_BIT = 0x0100, GL_LIST_BIT = 0x20000;
    /// <summary>
    /// Capability values passed to glEnable and glDisable.
    /// </summary>
    public const uint GL_CULL_FACE = 0x0B44, GL_DEPTH_TEST = 0x0B71, GL_TEXTURE_2D = 0x0DE1, GL_FOG = 0x0B60;
    /// <summary>
    /// GL_LIGHT0 has the same value, 0x4000, as GL_COLOR_BUFFER_BIT; a GL value only has meaning
    /// for the parameter it is passed to, so each constant must go to the call its name belongs to.
    /// </summary>
    public const uint GL_LIGHTING = 0x0B50, GL_LIGHT0 = 0x4000, GL_LIGHT1 = 0x4001;
    /// <summary>
    /// Primitive modes for glBegin and glDrawArrays.
    /// </summary>
    public const uint GL_POINTS = 0x0000, GL_LINE_LOOP = 0x0002, GL_LINE_STRIP = 0x0003, GL_POLYGON = 0x0009;
    public const uint GL_UNSIGNED_BYTE = 0x1401, GL_FLOAT = 0x1406, GL_RGB = 0x1907, GL_VERTEX_ARRAY = 0x8074;
    /// <summary>
    /// The two _MATRIX names are queries for glGetFloatv, which then writes 16 floats into the
    /// destination.
    /// </summary>
    public const uint GL_MODELVIEW = 0x1700, GL_PROJECTION = 0x1701, GL_MODELVIEW_MATRIX = 0x0BA6, GL_PROJECTION_MATRIX = 0x0BA7;
    public const uint GL_LEQUAL = 0x0203, GL_SMOOTH = 0x1D01, GL_FRONT = 0x0404, GL_FRONT_AND_BACK = 0x0408, GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50, GL_NICEST = 0x1102;
    public const uint GL_FOG_DENSITY = 0x0B62, GL_FOG_START = 0x0B63, GL_FOG_END = 0x0B64, GL_FOG_MODE = 0x0B65, GL_FOG_COLOR = 0x0B66;
    /// <summary>
    /// These are int, not uint, because they are passed as the int value of glFogi with
    /// GL_FOG_MODE.
    /// </summary>
    public const int GL_EXP = 0x0800, GL_EXP2 = 0x0801;
    public const uint GL_AMBIENT = 0x1200, GL_DIFFUSE = 0x1201, GL_POSITION = 0x1203, GL_AMBIENT_AND_DIFFUSE = 0x1602;
    public const uint GL_VENDOR = 0x1F00, GL_RENDERER = 0x1F01, GL_VERSION = 0x1F02, GL_EXTENSIONS = 0x1F03;
    public const uint GL_TEXTURE_MAG_FILTER = 0x2800, GL_TEXTURE_MIN_FILTER = 0x2801;
    /// <summary>
    /// Extension tokens; they are only accepted when the driver lists the anisotropic filtering
    /// extension in the GL_EXTENSIONS string.
    /// </summary>
    public const uint GL_TEXTURE_MAX_ANISOTROPY_EXT = 0x84FE, GL_MAX_TEXTURE_MAX_ANISOTROPY_EXT = 0x84FF;
    /// <summary>
    /// These are int because glTexParameteri takes its value as int; the MIPMAP variants are only
    /// valid for GL_TEXTURE_MIN_FILTER.
    /// </summary>
    public const int GL_NEAREST = 0x2600, GL_LINEAR = 0x2601, GL_NEAREST_MIPMAP_NEAREST = 0x2700, GL_LINEAR_MIPMAP_NEAREST = 0x2701;
    public const int GL_NEAREST_MIPMAP_LINEAR = 0x2702, GL_LINEAR_MIPMAP_LINEAR = 0x2703;
    /// <summary>
    /// Flags are ORed into tagPIXELFORMATDESCRIPTOR.dwFlags; all three together give 0x01 | 0x04 |
    /// 0x20 = 0x25.
    /// </summary>
    public const uint PFD_DOUBLEBUFFER = 0x01, PFD_DRAW_TO_WINDOW = 0x04, PFD_SUPPORT_OPENGL = 0x20;
    public const byte PFD_TYPE_RGBA = 0, PFD_MAIN_PLANE = 0;
    /// <summary>
    /// Values for CreateFontA, whose weight parameter is int while the charset, precision, quality
    /// and pitch parameters are uint.
    /// </summary>
    public const int FW_BOLD = 700;
    public const uint FALSE = 0, ANSI_CHARSET = 0, OUT_TT_PRECIS = 4, CLIP_DEFAULT_PRECIS = 0, ANTIALIASED_QUALITY = 4;
    public const uint FF_DONTCARE = 0, DEFAULT_PITCH = 0;
    /// <summary>
    /// Arguments for CreateFileA, CreateFileMappingA and MapViewOfFile in the read-only file
    /// mapping sequence.
    /// </summary>
    public const uint GENERIC_READ = 0x80000000, FILE_SHARE_READ = 0x01, OPEN_EXISTING = 3, FILE_FLAG_SEQUENTIAL_SCAN = 0x08000000;
    /// <summary>
    /// INVALID_FILE_SIZE is the value GetFileSize returns on failure.
    /// </summary>
    public const uint INVALID_FILE_SIZE = 0xFFFFFFFF, PAGE_READONLY = 0x02, FILE_MAP_READ = 0x04;
    /// <summary>
    /// CreateFileA reports failure with a pointer that has all bits set, not with null. A pointer
    /// value cannot be const, so it is a static readonly field.
    /// </summary>
    public static unsafe readonly void* INVALID_HANDLE_VALUE = (void*)(-1);

    // generic C api's
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern uint GetTickCount();

    // OpenGL API's
    [DllImport("GLU32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void gluLookAt(double p0, double p1, double p2, double p3, double p4, double p5, double p6, double p7, double p8);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glColor4f(float p0, float p1, float p2, float p3);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glDisable(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glEnd();
    /// <summary>
    /// Reads three consecutive floats, and glTexCoord2fv reads two, so the memory must not move
    /// during the call.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glVertex3fv(float* p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glTexCoord2fv(float* p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glNormal3f(float p0, float p1, float p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glBegin(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glBindTexture(uint p0, uint p1);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glColor3ub(byte p0, byte p1, byte p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glEnable(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glDepthFunc(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glDrawArrays(uint p0, int p1, int p2);
    /// <summary>
    /// GL keeps this pointer and reads through it only when glDrawArrays runs, so the array must
    /// stay pinned until the draw is issued.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glVertexPointer(int p0, uint p1, int p2, void* p3);
    /// <summary>
    /// glVertexPointer data is used only while GL_VERTEX_ARRAY is enabled through this call.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glEnableClientState(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glDisableClientState(uint p0);
    /// <summary>
    /// Returns nonzero on success. Every gl* call needs a context made current on the calling
    /// thread; passing a null context releases it.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int wglMakeCurrent(HDC__* p0, HGLRC__* p1);
    [DllImport("GDI32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int DeleteObject(void* p0);
    /// <summary>
    /// Builds p3 glyph bitmaps, starting at character p1, from the font selected into the DC into
    /// display lists numbered from p2. The list range normally comes from glGenLists.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int wglUseFontBitmapsA(HDC__* p0, uint p1, uint p2, uint p3);
    /// <summary>
    /// Returns the object that was selected before; it should be selected back before the new font
    /// is deleted with DeleteObject.
    /// </summary>
    [DllImport("GDI32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void* SelectObject(HDC__* p0, void* p1);

    // GDI32.DLL
    [DllImport("GDI32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe HFONT__* CreateFontA(int p0, int p1, int p2, int p3, int p4, uint p5, uint p6, uint p7, uint p8, uint p9, uint p10, uint p11, uint p12, sbyte* p13);

    // OpenGL
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern uint glGenLists(int p0);
    /// <summary>
    /// Takes the base that glGenLists returned and the same count.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glDeleteLists(uint p0, int p1);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glViewport(int p0, int p1, int p2, int p3);
    /// <summary>
    /// Takes the vertical field of view in degrees, the aspect, and the near and far distances;
    /// near must be greater than zero.
    /// </summary>
    [DllImport("GLU32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void gluPerspective(double p0, double p1, double p2, double p3);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glLoadIdentity();
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glMatrixMode(uint p0);

    // generic windows api's
    [DllImport("USER32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int GetClientRect(HWND__* p0,
        tagRECT* p1);

    // generic OpenGL API's
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glClear(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glTranslatef(float p0, float p1, float p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glScalef(float p0, float p1, float p2);
    /// <summary>
    /// Sets an orthographic projection with depth from -1 to 1, suitable for drawing in window
    /// coordinates.
    /// </summary>
    [DllImport("GLU32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void gluOrtho2D(double p0, double p1, double p2, double p3);
    /// <summary>
    /// glPushMatrix and glPopMatrix must balance, or the matrix stack overflows or underflows.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glPushMatrix();
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glPopAttrib();
    /// <summary>
    /// Each element of the array is added to the glListBase value. With base b and a
    /// GL_UNSIGNED_BYTE string, byte 65 calls list b + 65.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glCallLists(int p0, uint p1, void* p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glListBase(uint p0);
    /// <summary>
    /// glPushAttrib(GL_LIST_BIT) saves the list base, and glPopAttrib restores it.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glPushAttrib(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glRasterPos2i(int p0, int p1);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glPopMatrix();
    /// <summary>
    /// Only shows the frame when the pixel format was chosen with PFD_DOUBLEBUFFER.
    /// </summary>
    [DllImport("GDI32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int SwapBuffers(HDC__* p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glFlush();

    // MSVCRT.DLL
    [DllImport("MSVCRT.DLL", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int strncmp(sbyte* p0,
        sbyte* p1,
        uint p2);
    /// <summary>
    /// The C runtime uses Cdecl, unlike the StdCall Win32 and GL exports. strcspn returns the
    /// length of the leading run of p0 that holds no character from p1, so "ab cd" with " " gives
    /// 2.
    /// </summary>
    [DllImport("MSVCRT.DLL", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe uint strcspn(sbyte* p0,
        sbyte* p1);
    /// <summary>
    /// These string functions take sbyte*, so a byte* such as the one glGetString returns needs a
    /// cast.
    /// </summary>
    [DllImport("MSVCRT.DLL", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe uint strlen(sbyte* p0);

    // OpenGL API's
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe byte* glGetString(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glFogf(uint p0, float p1);
    /// <summary>
    /// With GL_FOG_COLOR, reads four floats (RGBA).
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glFogfv(uint p0, float* p1);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glFogi(uint p0, int p1);
    /// <summary>
    /// Material and light vectors are four floats. A light position is transformed by the modelview
    /// matrix current at the time of the call.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glMaterialfv(uint p0, uint p1, float* p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glLightfv(uint p0, uint p1, float* p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glShadeModel(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glCullFace(uint p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glHint(uint p0, uint p1);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glClearColor(float p0, float p1, float p2, float p3);

    // generic WGL API's
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe HGLRC__* wglCreateContext(HDC__* p0);
    /// <summary>
    /// A window's pixel format can be set only once. It must be set before wglCreateContext is
    /// called on that DC.
    /// </summary>
    [DllImport("GDI32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int SetPixelFormat(HDC__* p0,
        int p1,
        tagPIXELFORMATDESCRIPTOR* p2);
    /// <summary>
    /// nSize must hold the descriptor's size. Returns a 1-based format index, or 0 when no format
    /// matches.
    /// </summary>
    [DllImport("GDI32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int ChoosePixelFormat(HDC__* p0,
        tagPIXELFORMATDESCRIPTOR* p1);
    [DllImport("USER32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe HDC__* GetDC(HWND__* p0);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int wglDeleteContext(HGLRC__* p0);
    /// <summary>
    /// Each DC from GetDC is returned here with the same window handle.
    /// </summary>
    [DllImport("USER32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int ReleaseDC(HWND__* p0,
        HDC__* p1);

    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glGetFloatv(uint p0, float* p1);
    /// <summary>
    /// Applies to the texture currently bound with glBindTexture.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern void glTexParameteri(uint p0, uint p1, int p2);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glGetIntegerv(uint p0, int* p1);
    /// <summary>
    /// Frees the IDs that glGenTextures handed out; p0 is their count.
    /// </summary>
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glDeleteTextures(int p0,
        uint* p1);
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe uint GetDriveTypeA(sbyte* p0);
    /// <summary>
    /// A zero offset and zero size map the whole file; the view stays valid until UnmapViewOfFile.
    /// </summary>
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void* MapViewOfFile(void* p0,
        uint p1,
        uint p2,
        uint p3,
        uint p4);
    /// <summary>
    /// Closes both the mapping handle and the file handle; the view should be unmapped first.
    /// </summary>
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int CloseHandle(void* p0);
    /// <summary>
    /// With both size parameters zero, the mapping takes the file's current size, and a zero-length
    /// file cannot be mapped this way.
    /// </summary>
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void* CreateFileMappingA(void* p0,
        _SECURITY_ATTRIBUTES* p1,
        uint p2,
        uint p3,
        uint p4,
        sbyte* p5);
    /// <summary>
    /// Returns the low 32 bits of the size; the high 32 bits go to p1 when it is not null.
    /// </summary>
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe uint GetFileSize(void* p0,
        uint* p1);
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void* CreateFileA(sbyte* p0,
        uint p1,
        uint p2,
        _SECURITY_ATTRIBUTES* p3,
        uint p4,
        uint p5,
        void* p6);
    [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int UnmapViewOfFile(void* p0);
    /// <summary>
    /// Scales the image to power-of-two sizes when needed, uploads all mipmap levels to the bound
    /// texture, and returns 0 on success.
    /// </summary>
    [DllImport("GLU32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe int gluBuild2DMipmaps(uint p0,
        int p1,
        int p2,
        int p3,
        uint p4,
        uint p5,
        void* p6);
    [DllImport("OPENGL32.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void glGenTextures(int p0,
        uint* p1);

    // frustum
    public static unsafe void SetAspect(CFrustum* e, float fAspect) { *(float*)e = fAspect; }
    /// <summary>
    /// Offsets follow CFrustum's sequential layout: fAspect at 0, fWidth at 4, fHeight at 8, then
    /// fPlanes from 12.
    /// </summary>
    public static unsafe void SetWidth(CFrustum* e, float fWidth) { *(float*)((byte*)e + 4) = fWidth; }
    public static unsafe void SetHeight(CFrustum* e, float fHeight) { *(float*)((byte*)e + 8) = fHeight; }
    public static unsafe float GetAspect(CFrustum* e) { return *(float*)e; }
    public static unsafe float GetWidth(CFrustum* e) { return *(float*)((byte*)e + 4); }
    public static unsafe float GetHeight(CFrustum* e) { return *(float*)((byte*)e + 8); }
    /// <summary>
    /// The 24 plane floats take 96 bytes from offset 12, so iBrushesCulled sits at 12 + 96 = 108.
    /// </summary>
    public static unsafe void ResetCounter(CFrustum* e) { *(int*)((byte*)e + 108) = 0; }
    public static unsafe void IncrementCounter(CFrustum* e) { *(int*)((byte*)e + 108) = *(int*)((byte*)e + 108) + 1; }
    public static unsafe int GetCounter(CFrustum* e) { return *(int*)((byte*)e + 108); }
    /// <summary>
    /// Sets the aspect and size to 1 and returns the same pointer. The planes are filled only by
    /// CalculateFrustum, and the counter by ResetCounter.
    /// </summary>
    public static unsafe CFrustum* InitFrustum(CFrustum* e)
    {
        *(float*)e = 1;
        *(float*)((byte*)e + 4) = 1;
        *(float*)((byte*)e + 8) = 1;
        return e;
    }
    /// <summary>
    /// Takes the six clip planes (right, left, bottom, top, far, near) from the current projection
    /// and modelview matrices; each plane is normalised so its distance is in world units.
    /// </summary>
    public static unsafe void CalculateFrustum(CFrustum* e)
    {
        // Each buffer holds a full 4x4 matrix as written by glGetFloatv; stackalloc memory is
        // released when the method returns.
        float* proj = stackalloc float[16];
        float* modl = stackalloc float[16];
        float* clip = stackalloc float[16];

        // Reads whatever matrices are current, so the camera must already be applied for the frame
        // being culled.
        glGetFloatv(GL_PROJECTION_MATRIX, proj);
        glGetFloatv(GL_MODELVIEW_MATRIX, modl);

        // Combines the two column-major arrays so that clip is the projection matrix times the
        // modelview matrix. For example, clip[0] = modl[0]*proj[0] + modl[1]*proj[4] +
        // modl[2]*proj[8] + modl[3]*proj[12].
        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 4; j++)
                clip[i * 4 + j] = modl[i * 4] * proj[j] + modl[i * 4 + 1] * proj[4 + j] + modl[i * 4 + 2] * proj[8 + j] + modl[i * 4 + 3] * proj[12 + j];

        for (int p = 0; p < 6; p++)
        {
            // Plane p adds (even) or subtracts (odd) column p / 2 from column 3.
            float fSign = (p % 2 == 0) ? -1 : 1;
            // fPlanes is a fixed buffer reached through the struct pointer, so plane p occupies
            // floats p*4 to p*4+3.
            float* plane = e->fPlanes + p * 4;

            // For p = 4 the sign is -1 and p / 2 = 2, giving plane[0] = clip[3] - clip[2],
            // plane[1] = clip[7] - clip[6], and so on.
            for (int k = 0; k < 4; k++)
                plane[k] = clip[k * 4 + 3] + fSign * clip[k * 4 + p / 2];

            // Only the normal (a, b, c) is measured; d is left out of the length.
            float fLength = (float)System.Math.Sqrt(plane[0] * plane[0] + plane[1] * plane[1] + plane[2] * plane[2]);

            // Dividing d by the same length keeps the plane unchanged, so a*x + b*y + c*z + d
            // becomes the signed distance from the point to the plane.
            for (int k = 0; k < 4; k++)
                plane[k] /= fLength;
        }
    }

    /// <summary>
    /// False only when all eight corners of the box lie behind one plane.
    /// </summary>
    public static unsafe bool BoxInFrustum(CFrustum* e, BoundingBox Box)
    {
        // Needs planes from a CalculateFrustum run after the current camera was set.
        for (int p = 0; p < 6; p++)
        {
            float* plane = e->fPlanes + p * 4;
            int iInside = 0;

            // Bits 0, 1 and 2 of c pick the positive or negative bound for X, Y and Z, so c = 5
            // (binary 101) gives the corner (pos X, neg Y, pos Z).
            for (int c = 0; c < 8; c++)
            {
                float x = (c & 1) != 0 ? Box.vPosBound.X : Box.vNegBound.X;
                float y = (c & 2) != 0 ? Box.vPosBound.Y : Box.vNegBound.Y;
                float z = (c & 4) != 0 ? Box.vPosBound.Z : Box.vNegBound.Z;

                // A corner lying exactly on the plane counts as inside.
                if (plane[0] * x + plane[1] * y + plane[2] * z + plane[3] >= 0)
                    iInside++;
            }

            // Stops at the first plane that has every corner behind it; later planes are not
            // tested.
            if (iInside == 0)
                return false;
        }

        return true;
    }
}
