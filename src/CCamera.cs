internal class CCamera
{
  /// <summary>
  /// Starts at the world's origin looking along +X; the map's Z axis is up.
  /// </summary>
  public CCamera(CConfig Config)
  {
    bInvertCamera = Config.bInvertCamera;
    fFrameInterval = 500;

    vUp.Z = 1;
    UpdateLookAt();
  }

  public void SetCamera()
  {
    Win32.gluLookAt(vPosition.X, vPosition.Y, vPosition.Z, vLookAt.X, vLookAt.Y, vLookAt.Z, vUp.X, vUp.Y, vUp.Z);
  }

  /// <summary>
  /// Milliseconds between the last two UpdateTimeElapsed calls.
  /// </summary>
  public float GetTimeElapsed()
  {
    return fTimeElapsed;
  }

  /// <summary>
  /// Turns the view by a mouse movement in pixels: X turns left and right, Y up and down (the other
  /// way round when inverted); the pitch stops short of straight up and down.
  /// </summary>
  public void Turn(int iX, int iY)
  {
    vAngle.X -= iX * 0.25f;
    vAngle.Y += (bInvertCamera ? iY : -iY) * 0.25f;
    vAngle.Y = System.Math.Max(-89.0f, System.Math.Min(89.0f, vAngle.Y));
    UpdateLookAt();
  }

  /// <summary>
  /// Moves along the view direction (forward) and to its right (sideways); negative values go back
  /// and left.
  /// </summary>
  public void Move(float fForward, float fSideways)
  {
    float fYaw = vAngle.X * (float)System.Math.PI / 180;

    vPosition.X += (vLookAt.X - vPosition.X) * fForward + (float)System.Math.Sin(fYaw) * fSideways;
    vPosition.Y += (vLookAt.Y - vPosition.Y) * fForward - (float)System.Math.Cos(fYaw) * fSideways;
    vPosition.Z += (vLookAt.Z - vPosition.Z) * fForward;
    UpdateLookAt();
  }

  private void UpdateLookAt()
  {
    float fYaw = vAngle.X * (float)System.Math.PI / 180;
    float fPitch = vAngle.Y * (float)System.Math.PI / 180;

    vLookAt.X = vPosition.X + (float)(System.Math.Cos(fPitch) * System.Math.Cos(fYaw));
    vLookAt.Y = vPosition.Y + (float)(System.Math.Cos(fPitch) * System.Math.Sin(fYaw));
    vLookAt.Z = vPosition.Z + (float)System.Math.Sin(fPitch);
  }

  public float GetFPS()
  {
    return fFPS;
  }

  public void InitializePerformanceCounter()
  {
    fTimeElapsed = 0;
    fFPS = 0;
    lLastTick = (int)Win32.GetTickCount();
    lLastFPSUpdateTick = lLastTick;
  }

  /// <summary>
  /// Call once per frame; frame rate is refreshed only after fFrameInterval milliseconds pass.
  /// </summary>
  public void UpdateTimeElapsed()
  {
    int lTick = (int)Win32.GetTickCount();

    fTimeElapsed = lTick - lLastTick;

    float fTicks = lTick - lLastFPSUpdateTick;

    if (fTicks >= fFrameInterval)
    {
      // Frames per millisecond scaled to seconds; e.g. 30 frames over 500 ms gives 60.
      fFPS = lFrames / fTicks * 1000;
      lLastFPSUpdateTick = lTick;
      lFrames = 0;
    }

    lFrames++;
    lLastTick = lTick;
  }

  private Vertex3f vPosition;
  private Vertex3f vLookAt;
  private Vertex3f vUp;
  private Vertex2f vAngle;

  private float fTimeElapsed;
  private int lLastTick;

  private float fFPS;
  private int lLastFPSUpdateTick;
  private int lFrames;
  private float fFrameInterval;

  private bool bInvertCamera;
}
