using UnityEngine;

[DisallowMultipleComponent]
public class SessionManager : MonoBehaviour
{
    public static SessionManager Instance;

    public bool levelPlayed = false;
    public bool levelFullyLoaded = false;
    
    //Extra features
    public bool ScreenshotMode = false;

    public int lastLevelPlayed = -1;
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
