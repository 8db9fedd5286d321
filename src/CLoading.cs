/*
 * Splash scene: waits until SplashTime seconds have passed since Awake, then keeps the screen
 * awake, sets the camera aspect, caches a Chartboost interstitial and loads Lobby.
 */
using UnityEngine;
using System.Collections;
using ChartboostSDK;

public class CLoading : MonoBehaviour
{
    private float m_StartTime = 0f;

    public float SplashTime = 2f;

    void Awake()
    {
        m_StartTime = Time.time;
    }

    IEnumerator Start()
    {
        // Only the remaining part is waited, e.g. with 2 s and 0.3 s already gone it waits 1.7 s.
        float SleepTime = SplashTime - (Time.time - m_StartTime);
        if (SleepTime > 0)
        {
            yield return new WaitForSeconds(SleepTime);
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;
        Chartboost.cacheInterstitial(CBLocation.Default);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Lobby");
    }
}
