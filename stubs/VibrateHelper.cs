// Stand-in for the phone's vibration motor: it logs the duration.
public static class VibrateHelper
{
    public static void Vibrate(long milliseconds) => UnityEngine.Debug.Log("vibrate " + milliseconds + " ms");
}
