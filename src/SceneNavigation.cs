using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneNavigation : MonoBehaviour
{
    // Singleton.
    public static SceneNavigation instance = null;

    // Kontroluje animację fade.
    [SerializeField] private Image overlayImage;

    // Kontroluje czas trwania.
    [SerializeField] private float transitionTime;

    // Krzywa animacji przezroczystości.
    [SerializeField] private AnimationCurve animationCurve;

    /// <summary>
    /// The first instance persists across scene loads; later copies destroy their own object.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <Summary>
    /// Load level by name
    /// </Summary>

    public void LoadScene(string sceneName)
    {
        // Load level
        StartCoroutine(SceneFadeIn(sceneName));
    }

    private IEnumerator SceneFadeOut()
    {
        float timer = 1f;

        while (timer > 0f)
        {
            // transitionTime is a rate, not a duration: at 2 the fade takes about half a second.
            // The timer runs from 1 down to just below 0, so the curve is read in reverse.
            timer -= Time.deltaTime * transitionTime;

            // Kontroluje właściwość koloru
            Color overlayColor = new Color(0f, 0f, 0f, animationCurve.Evaluate(timer));
            overlayImage.color = overlayColor;

            yield return 0;
        }

        // Kiedy animacja jest zakończona
        overlayImage.raycastTarget = false;
    }

    /// <summary>
    /// The overlay blocks clicks from the start of loading until the fade-out ends.
    /// </summary>
    private IEnumerator SceneFadeIn(string sceneName)
    {
        // Włączenie blokowania kliknięć przez obraz nakładki
        overlayImage.raycastTarget = true;

        // Rozpocznie ładowanie nowej sceny
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);

        // Po ukończeniu ładowania adowania, nowa scena będzie załadowana ale nie aktywna
        asyncOperation.allowSceneActivation = false;

        // Kontroluj, kiedy ładowanie nowej sceny ukończy progres podczas fade vice vera
        while (asyncOperation.progress < 0.9f)
        {
            // While activation is held, loading progress stops at 0.9, so this waits for that
            // point and never for 1.
            yield return null;
        }

        float timer = 0f;

        while (timer < 1f)
        {
            //Kontroluje właściwość koloru
            timer += Time.deltaTime * transitionTime;

            //Pokazuje odpowiedni kolor
            Color overlayColor = new Color(0f, 0f, 0f, animationCurve.Evaluate(timer));
            overlayImage.color = overlayColor;

            yield return 0;
        }

        // Aktywuje nową scenę
        asyncOperation.allowSceneActivation = true;

        // Rozpocznij animację zanikania
        StartCoroutine(SceneFadeOut());
    }
}
