/*
 * Shows a tutorial overlay when a FireBoy or WaterGirl first enters; public Step2 hides it and
 * calls SwapController.
 */
using UnityEngine;

public class TutorialLevel1 : MonoBehaviour
{
    bool once;
    [SerializeField] GameObject overlay;

    private void Step1()
    {
        // Keeps the overlay from reappearing after Step2 hides it.
        if (once) return;
        once = true;
        overlay.SetActive(true);
    }
    
    public void Step2()
    {
        overlay.SetActive(false);
        GameManagement.instance.SwapController();
    }
    
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "FireBoy" || collider.tag == "WaterGirl")
        {
            Step1();
        }
    }
}
