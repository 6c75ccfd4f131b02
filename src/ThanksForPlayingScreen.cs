using UnityEngine;
using UnityEngine.SceneManagement;

public class ThanksForPlayingScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GoBackToMain() {
        SceneManager.LoadScene("TitleScreen");
    }

    public void VisitRebelStoryPage() {
        Application.OpenURL("https://store.steampowered.com/app/533050/Lazy_Galaxy_Rebel_Story");
    }

    public void QuitGame() {
        // Quitting goes through Session rather than Application.Quit.
        Session.Quit();
    }
}
