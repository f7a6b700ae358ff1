using UnityEngine;
using System;

public class TimeManager : MonoBehaviour
{
    DateTime lastMinimize;
    double minimizedSeconds;

    private bool isPaused;

    /// <summary>
    /// A pause stamps the time, and the next focus after that pause subtracts the time spent away.
    /// </summary>
    void OnApplicationPause(bool isGamePause)
    {
        if (isGamePause)
        {
            isPaused = true;
            GoToMinimize();
        }
    }

    void OnApplicationFocus(bool isGameFocus)
    {
        // isPaused is cleared by the focus that follows the pause, whether the pause ends before or
        // after it, so focus changes without a pause are ignored.
        if (isPaused && isGameFocus)
        {
            isPaused = false;
            GoToMaximize();
        }
    }

    public void GoToMaximize()
    {
        minimizedSeconds = (DateTime.Now - lastMinimize).TotalSeconds;
        
        if (MultiPlayerGame.instance.isShowTimer)
        {
            // Fractions are dropped: 12.8 seconds away removes 12 from timeLeft.
            MultiPlayerGame.instance.timeLeft = MultiPlayerGame.instance.timeLeft - ((int)minimizedSeconds);
            Debug.Log("timeLeft " + MultiPlayerGame.instance.timeLeft);
        }
    }

    public void GoToMinimize()
    {
        lastMinimize = DateTime.Now;
        Debug.Log("lastMinimize " + lastMinimize);
    }
}
