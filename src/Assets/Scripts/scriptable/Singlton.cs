/*
 * Looks up the scene's T on first access and caches it. If a later lookup finds a different T, the
 * component that was found is destroyed.
 */
using UnityEngine;

public class Singlton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            else if(instance != FindObjectOfType<T>())
            {
                Destroy(FindObjectOfType<T>());
            }
            return instance;
        }
        
    }
}
