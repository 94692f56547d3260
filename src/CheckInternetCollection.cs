/*
 * Gates the play button behind a connectivity check when remote config requires internet. Start
 * hides the button and runs a web request coroutine. Its callback shows the button and initializes
 * ads on success, or shows an error text on failure. Resuming the app retries the check until one
 * succeeds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CheckInternetCollection : MonoBehaviour
{
    public GameObject buttonPlay = null;
    public Text textMessage = null;
    bool internetConnect = false;

    IEnumerator checkInternetConnection(System.Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        // Any request error, including having no network, counts as offline; the response body is
        // never read.
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    private void Start()
    {
        if (RemoteConfigController.GetInstance()._InternetRequire)
        {
            buttonPlay.SetActive(false);
            textMessage.gameObject.SetActive(true);
            textMessage.text = "Connecting";
            StartCoroutine(checkInternetConnection(OnConnected));
        }
        else
        {
            buttonPlay.SetActive(true);
            textMessage.gameObject.SetActive(false);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Retries only when resuming from pause and no earlier check has succeeded.
        if (pause == false && internetConnect == false)
        {
            if (RemoteConfigController.GetInstance()._InternetRequire)
            {
                StartCoroutine(checkInternetConnection(OnConnected));
            }
        }
    }


    void OnConnected(bool result)
    {
        if (result == true)
        {
            internetConnect = true;
            buttonPlay.SetActive(true); 
            textMessage.gameObject.SetActive(false);
            MyAdvertisement.instance.InitAds();
        }
        else
        {
            textMessage.text = "Error. Please check your internet connection!";
        }
    }
}
