/*
 * Keeps one music object alive across scene loads. Copies created by a reload destroy themselves.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    public static Music instance;

    void Awake()
    {
        if (instance != null) { Destroy(gameObject); }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
