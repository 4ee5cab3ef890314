/*
 * Downloads a text file from url once at start and shows or hides this object by the
 * showPromoButton flag found in it; on a request error the object is hidden, and with neither flag
 * it stays as it was.
 */
using System;
using System.Collections;
using UnityEngine;

public class FetchDataFromURL : MonoBehaviour
{
    public string url = "http://www.promo-config.example/clickbait/taptofishconfig.txt";
    
    private void Start()
    {
        StartCoroutine(FetchData((showButton) =>
        {
            gameObject.SetActive(showButton);
        }));
    }

    private IEnumerator FetchData(Action<bool> callBack)
    {
        WWW w = new WWW(url);
        yield return w;
        if (w.error != null)
        {
            Debug.LogWarning("FetchDataFromURL: "+w.error);
            gameObject.SetActive(false);
        }
        else if(w.text.Contains("showPromoButton=true"))
        {
            callBack(true);
        }
        else if(w.text.Contains("showPromoButton=false"))
        {
            callBack(false);
        }
        w.Dispose();
    }
}
