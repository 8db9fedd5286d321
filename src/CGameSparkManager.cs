/*
 * Keeps a single persistent instance across scene loads: the first copy survives through
 * DontDestroyOnLoad, and any later copy destroys its own GameObject.
 */
using UnityEngine;

public class CGameSparkManager : MonoBehaviour {
    private static CGameSparkManager instance = null;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
