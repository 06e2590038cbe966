using System.Collections;
using UnityEngine;

/// <summary>
/// Ad control: the ad-control server's answer decides which interstitials may show
/// (isCanAttack "1" or "2").
/// </summary>
public partial class AdsManager
{
    /// <summary>
    /// Address of the ad-control server, set in the scene. Left empty, no request is made.
    /// </summary>
    public string controlUrl;

    /// <summary>
    /// Asks the server once, at Awake. The answer arrives later, so isCanAttack stays unset until
    /// then, and for good when the request fails: no interstitial shows.
    /// </summary>
    public void HttpRequestControlls()
    {
        Debug.Log("组件AdsManager-------HttpRequestControlls(controlUrl)=" + controlUrl);
        if (string.IsNullOrEmpty(controlUrl))
            return;

        StartCoroutine(RequestControlls(controlUrl));
    }

    IEnumerator RequestControlls(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                isCanAttack = www.text.Trim();
                Debug.Log("组件AdsManager-------RequestControlls(isCanAttack)=" + isCanAttack);
            }
            else
            {
                Debug.Log("组件AdsManager-------RequestControlls(error)=" + www.error);
            }
        }
    }
}
