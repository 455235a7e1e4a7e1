/*
 * Both buttons close the popup; Quit also loads the Home scene through Transition with
 * ThemeManager.theme.A1.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnQuitPopupController : MonoBehaviour
{
    void Start()
    {
        
    }

    public void StayClicked()
    {
        GetComponent<Popup>().Close();
    }

    public void QuitClicked()
    {
        GetComponent<Popup>().Close();
        Transition.LoadLevel("Home", 1f, ThemeManager.theme.A1);
    }


}
