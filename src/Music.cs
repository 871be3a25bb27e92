using UnityEngine;

public class Music : MonoBehaviour
{
    public static Music i;

    void Awake()
    {
        // Only one instance survives scene reloads; a copy in a reloaded scene destroys itself.
        if (i != null) { Destroy(gameObject); }
        else
        {
            i = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
