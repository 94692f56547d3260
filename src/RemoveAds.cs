using UnityEngine;

public class RemoveAds : MonoBehaviour
{
    [SerializeField] private GameObject removeAdsButton;

    /// <summary>
    /// The button is hidden only when NoAds is stored as 1; any other value shows it.
    /// </summary>
    void Start()
    {
        // Przypisanie instancji z obiektu DataManagement
        int removeAds = DataManagement.instance.NoAds;

        // Jeżeli reklamy nie zostały jeszcze usunięte, przycisk zostanie aktywowany
        removeAdsButton.SetActive(removeAds != 1);
    }

    public void RemoveAdsButtonClick()
    {
        // Uzyskanie dostępu do singleton'a, wywołanie metody kupna produktu usunięcia reklam
        InAppPurchase.instance.BuyProduct(0, BuyDone);
    }

    /// <summary>
    /// Called back from the purchase of product 0. It stores the flag and hides the button.
    /// </summary>
    private void BuyDone()
    {
        // Przypisanie w pamięci wartości 1
        DataManagement.instance.NoAds = 1;

        // Deaktywacja przycisku
        removeAdsButton.SetActive(false);
    }
}
