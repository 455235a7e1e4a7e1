/*
 * Opens the store page for the app through Application.OpenURL.
 */
using UnityEngine;

public class RateUs : MonoBehaviour
{
    void Start()
    {
        
    }

    public void rateUs()
    {
        Application.OpenURL("market://details?id=com.quavivel.game");
    }
}
