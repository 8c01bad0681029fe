/*
 * Static helpers over lists of Vector points. They take the mean point, test for a near-duplicate,
 * check the ±8192 world bounds, reverse the order, and compute a unit normal from three points.
 * SortVectors orders a polygon's points around their centre about a normal, and ArrangeCCW chooses
 * their winding from a reference point.
 */
using System;
using System.Collections;

internal class VectorMath
{
  public static Vector Cross(Vector Left, Vector Right)
  {
    return Left.Cross(Right);
  }

  public static float Dot(Vector Left, Vector Right)
  {
    return Left.Dot(Right);
  }

  public static Vector MakeOrigin(ArrayList Vectors)
  {
    float X;
    float Y;
    float Z;
    int I;
    Vector Vector;

    X = 0.0f;
    Y = 0.0f;
    Z = 0.0f;

    for (I = 0; I < Vectors.Count; I++)
    {
      Vector = (Vector)Vectors[I];

      X += Vector.X;
      Y += Vector.Y;
      Z += Vector.Z;
    }

    // The mean of the points: (0,0,0), (2,0,0) and (2,2,0) give (1.333, 0.667, 0).
    X = 1.0f / Vectors.Count * X;
    Y = 1.0f / Vectors.Count * Y;
    Z = 1.0f / Vectors.Count * Z;

    return new Vector(X, Y, Z);
  }

  public static bool PointInVectors(ArrayList Vectors, Vector Point)
  {
    int I;
    Vector Vector;

    for (I = 0; I < Vectors.Count; I++)
    {
      Vector = (Vector)Vectors[I];

      // True when Point lies strictly within 0.01 of some listed point on every axis: a point
      // 0.005 away on each axis counts as present, and one 0.01 away does not.
      if (!(Point.X <= Vector.X - 0.01) && !(Point.X >= Vector.X + 0.01) && !(Point.Y <= Vector.Y - 0.01) && !(Point.Y >= Vector.Y + 0.01) && !(Point.Z <= Vector.Z - 0.01) && !(Point.Z >= Vector.Z + 0.01))
        return true;
    }

    return false;
  }

  public static bool PointInWorld(Vector Point)
  {
    // Bounds are inclusive: ±8192 itself is inside.
    if (Point.X < -8192)
      return false;
    else if (Point.X > 8192)
      return false;
    else if (Point.Y < -8192)
      return false;
    else if (Point.Y > 8192)
      return false;
    else if (Point.Z < -8192)
      return false;
    else if (Point.Z > 8192)
      return false;
    else
      return true;
  }

  public static void FlipVectors(ArrayList Vectors)
  {
    int I;
    object TempVector;

    // Swaps the ends inward; with an odd count, the middle point stays where it is.
    for (I = 0; I < Vectors.Count / 2; I++)
    {
      TempVector = Vectors[I];
      Vectors[I] = Vectors[Vectors.Count - (I + 1)];
      Vectors[Vectors.Count - (I + 1)] = TempVector;
    }
  }

  public static Vector CalculateNormal(ArrayList Vectors)
  {
    if (Vectors.Count < 3)
      return new Vector(0, 0, 0);
    else
      return CalculateNormal((Vector)Vectors[0], (Vector)Vectors[1], (Vector)Vectors[2]);
  }

  public static Vector CalculateNormal(Vector V0, Vector V1, Vector V2)
  {
    // For example, V0=(1,0,0), V1=(0,0,0) and V2=(0,1,0) give (0,1,0)×(1,0,0) = (0,0,-1).
    Vector Result = Cross(V2 - V1, V0 - V1);

    Result.Normalize();

    return Result;
  }

  public static void ArrangeCCW(Vector Origin, ArrayList Vectors)
  {
    // Fewer than three points have no winding to decide.
    if (Vectors.Count < 3)
      return;

    Vector V0 = (Vector)Vectors[0];
    Vector V1 = (Vector)Vectors[1];
    Vector V2 = (Vector)Vectors[Vectors.Count - 1];

    Vector O = MakeOrigin(Vectors);
    Vector Vec0 = O - V0;
    Vector Vec1 = O - V1;
    Vector Vec2 = O - V2;

    // When the points are in order around the centre, the crosses with the next and with the last
    // point face opposite sides of the plane. Each is made unit length and placed at the centre,
    // and the list is reversed when the tip built with the next point lies farther from Origin.
    Vector O0 = Vec0.Cross(Vec1);
    Vector O1 = Vec0.Cross(Vec2);

    O0.Normalize();
    O1.Normalize();

    O0 = O0 + O;
    O1 = O1 + O;

    float Len0 = (Origin - O0).Length();
    float Len1 = (Origin - O1).Length();

    if (Len0 > Len1)
      FlipVectors(Vectors);
  }

  public static void SortVectors(ArrayList Vectors, Vector N)
  {
    Vector O = MakeOrigin(Vectors);
    Vector V0;
    Vector Vn;
    float Value;
    float Dot;
    Vector Cross;
    int Pivot;

    // A selection sort by angle. Each candidate scores the cosine of its angle from the previous
    // point, plus 2 when it turns negatively about N, and the highest score takes the slot. For
    // example, with the previous point at 0°, a point at -30° scores 2.866 and beats one at +10°,
    // which scores 0.985.
    for (int I = 1; I < Vectors.Count - 1; I++)
    {
      Pivot = -1;
      Value = -1;

      V0 = (Vector)Vectors[I - 1] - O;
      V0.Normalize();

      for (int J = I; J < Vectors.Count; J++)
      {
        Vn = (Vector)Vectors[J] - O;
        Vn.Normalize();

        Dot = V0.Dot(Vn);
        Cross = V0.Cross(Vn);
 
        if (Cross.Dot(N) < 0)
          Dot = 2.0f + Dot;

        if (Dot > Value)
        {
          Value = Dot;
          Pivot = J;
        }
      }

      // No swap is made when the best point is already in its slot.
      if (Pivot != I && Pivot != -1)
      {
        object TempVector = Vectors[I];

        Vectors[I] = Vectors[Pivot];
        Vectors[Pivot] = TempVector;
      }
    }
  }
}
