using UnityEngine;

public class NotDistory : MonoBehaviour
{
    public bool isNotDistory = true;

    private static NotDistory instance = null;

    // Use this for initialization
    void Awake()
    {
        // The flag only toggles Update; the single-copy check below still runs.
        enabled = isNotDistory;
        // A later copy, such as one from a reloaded scene, destroys itself and leaves the first
        // instance alive.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
