using UnityEngine;

// The level page: holds the UI and the level's view, starts the level and marks it complete.
public class LevelPageManager : MonoBehaviour
{
    public static LevelPageManager Instance;

    public UIController uiController;
    public ParticleSystem quanpingsmallParticle;
    public BaseView view;

    public bool levelComplete { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        view.SendMessage("PreLoadComplete");
    }

    public void SetLevelComplete()
    {
        levelComplete = true;
        Debug.Log("Level complete");
    }
}
