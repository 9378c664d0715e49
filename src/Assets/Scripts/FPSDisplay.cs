/*
 * Counts frames in windows of just over one second of level time and draws the last finished count
 * as a label in the top-left corner.
 */
using UnityEngine;
public class FPSDisplayScript : MonoBehaviour
{
  float timeSecondStart;
  public int fps;
  public int lastFPS;
  public GUIStyle textStyle;
  void Start()
  {
    timeSecondStart = Time.timeSinceLevelLoad;
    DontDestroyOnLoad(this);
  }

  void Update()
  {
    if (Time.timeSinceLevelLoad - timeSecondStart <= 1)
    {
      fps++;
    }
    else
    {
      // The frame that closes the window is counted too.
      lastFPS = fps + 1;
      timeSecondStart = Time.timeSinceLevelLoad;
      fps = 0;
    }
  }

  void OnGUI()
  {
    GUI.Label(new Rect(5, 5, 30, 30), "" + lastFPS, textStyle);
  }
}
