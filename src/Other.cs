using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the fields in declared order, so they match native memory.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct BoundingSphere
{
    public Vertex3f vOrigin;
    public float fRadius;
};

[StructLayout(LayoutKind.Sequential)]
internal struct BoundingBox
{
    public Vertex3f vNegBound;
    public Vertex3f vPosBound;
};

internal class Vector
{
    public Vector(float X, float Y, float Z) { this.X = X; this.Y = Y; this.Z = Z; }
    public Vector() { this.X = 0; this.Y = 0; this.Z = 0; }

    // Overloaded arithmetic operators
    public static Vector operator +(Vector Left, Vector Right)
    {
        return new Vector(Left.X + Right.X, Left.Y + Right.Y, Left.Z + Right.Z);
    }

    public static Vector operator -(Vector Left, Vector Right)
    {
        return new Vector(Left.X - Right.X, Left.Y - Right.Y, Left.Z - Right.Z);
    }
    
    public static Vector operator *(Vector Left, float Right)
    {
        return new Vector(Left.X * Right, Left.Y * Right, Left.Z * Right);
    }

    // Overloaded logical operators
    public static bool operator ==(Vector Left, Vector Right)
    {
        // Comparison is exact float equality with no tolerance. A null operand throws.
        return (Left.X == Right.X && Left.Y == Right.Y && Left.Z == Right.Z) ? true : false;
    }

    public static bool operator !=(Vector Left, Vector Right)
    {
        return (Left.X != Right.X || Left.Y != Right.Y || Left.Z != Right.Z) ? true : false;
    }

    // Move this vector
    public void Move(float X, float Y, float Z)
    {
        this.X += X;
        this.Y += Y;
        this.Z += Z;
    }
    
    // Calculate length
    public float Length()
    {
        // For example, the vector (3, 4, 0) has length 5.
        return (float)System.Math.Sqrt((Z * Z) + (Y * Y) + (X * X));
    }

    // Normalize vector (make sure result has a length of one :)
    public void Normalize()
    {
        float fLength = Length();

        // A zero vector is left as zero instead of dividing by zero.
        if(fLength != 0.0f) { fLength = 1.0f / fLength; }

        X *= fLength;
        Y *= fLength;
        Z *= fLength;
    }

    // Calculate dot product of this vector and V
    public float Dot(Vector V)
    {
        return ((V.Z * Z) + (V.Y * Y) + (V.X * X));
    }

    // Calculate cross product of this vector and V
    public Vector Cross(Vector V)
    {
        // For example, (1,0,0) crossed with (0,1,0) gives (0,0,1).
        return new Vector((V.Z * Y) - (V.Y * Z), (V.X * Z) - (V.Z * X), (V.Y * X) - (V.X * Y));
    }

    // Return a string to use in message boxes and / or print to files
    public override string ToString()
    {
        // The numbers are formatted with the current culture, so the decimal separator can vary
        // between machines.
        return X.ToString() + ", " + Y.ToString() + ", " + Z.ToString();
    }

    public float X, Y, Z;
}

[StructLayout(LayoutKind.Sequential)]
internal struct Vertex2f
{
    public float X, Y;
};

[StructLayout(LayoutKind.Sequential)]
internal struct Vertex3f
{
    public float X, Y, Z;
};

[StructLayout(LayoutKind.Sequential)]
internal struct Vertex2i
{
    public int X, Y;
};

[StructLayout(LayoutKind.Sequential)]
internal struct Color3uc
{
    public byte R, G, B;
};

[StructLayout(LayoutKind.Sequential)]
internal struct Color4f
{
    public Color4f(float R, float G, float B, float A) { this.R = R; this.G = G; this.B = B; this.A = A; }
    public float R, G, B, A;
};

// Opaque handles: only pointers to them are passed around.
internal struct HDC__ { public int unused; };
internal struct HGLRC__ { public int unused; };
internal struct HWND__ { public int unused; };
internal struct HFONT__ { public int unused; };

[StructLayout(LayoutKind.Sequential)]
internal struct tagRECT
{
    public int left, top, right, bottom;
};

[StructLayout(LayoutKind.Sequential)]
internal struct tagPIXELFORMATDESCRIPTOR
{
    public ushort nSize, nVersion;
    public uint dwFlags;
    public byte iPixelType, cColorBits, cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift;
    public byte cAlphaBits, cAlphaShift, cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
    public byte cDepthBits, cStencilBits, cAuxBuffers, iLayerType, bReserved;
    public uint dwLayerMask, dwVisibleMask, dwDamageMask;
};

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _SECURITY_ATTRIBUTES
{
    public uint nLength;
    public void* lpSecurityDescriptor;
    public int bInheritHandle;
};

/// <summary>
/// The view's aspect and size, its six clip planes (a, b, c, d each) and the brushes culled this
/// frame, at the byte offsets Win32's frustum helpers read.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CFrustum
{
    public float fAspect;
    public float fWidth;
    public float fHeight;
    public fixed float fPlanes[24];
    public int iBrushesCulled;
};
