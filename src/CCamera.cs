internal class CCamera
{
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
