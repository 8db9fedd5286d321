/*
 * Generic lazy singleton base for MonoBehaviour types. Instance returns an existing scene object
 * of type T. If none exists it creates a new GameObject with T that survives scene loads. After
 * OnApplicationQuit it returns null, so no new object is made during shutdown.
 */
using UnityEngine;

public class CSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Public Methods

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting) 
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When several objects of T exist, the one found first is returned and nothing
                    // is created.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        // Keeps the created singleton across scene loads.
                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }

    #endregion

    #region Editor methods

    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }   
    #endregion
    #region Private Fields

    /// <summary>
    /// Static fields of a generic class are separate for each T, so each type has its own instance
    /// and quitting flag.
    /// </summary>
    private static T _instance;

    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    #endregion
}
