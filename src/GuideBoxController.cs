/*
 * Hides the guide box at first, then reveals it with a particle burst after a delay. It opens the
 * current level's guide page on request and hides the box again with the same burst. A click on
 * this object is passed to the game manager.
 */
using UnityEngine;

public class GuideBoxController : MonoBehaviour
{

    public ParticleSystem fx;
    public GameObject guideBox;
    public float timeAppear = 15f;

    public string[] levelGuideUrls;

    CircleCollider2D collider;
    private void Awake()
    {
        collider = GetComponent<CircleCollider2D>();
        guideBox.gameObject.SetActive(false);
    }

    void Start()
    {
        // Uses the box's world position as the collider's local offset, placing the click area
        // where the box sits.
        collider.offset = guideBox.transform.position;
        Invoke("GuideBoxACtive", timeAppear);
    }

    void GuideBoxACtive()
    {
        fx.transform.position = guideBox.transform.position;
        fx.Play();
        guideBox.SetActive(true);
        // Raises the child mesh's draw order so the revealed box renders above other sprites.
        GetComponentInChildren<SkinnedMeshRenderer>().sortingOrder = 100;
    }

    public void GuideProcess()
    {
        int _currentLevel = GameManagement.instance.GET_currentLevel;

        if (levelGuideUrls[_currentLevel] == null)
            return;
        Application.OpenURL(levelGuideUrls[_currentLevel]);
    }

    public void Disappear()
    {
        if (guideBox.activeSelf == false)
            return;
        fx.transform.position = guideBox.transform.position;
        fx.Play();
        guideBox.SetActive(false);
    }

    void OnMouseDown()
    {
        GameManagement.instance.ActiveGuide();
    }
}
