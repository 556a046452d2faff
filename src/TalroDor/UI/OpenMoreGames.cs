/*
 * Button handler that opens a fixed web page in the system browser.
 */
using UnityEngine;

namespace TalroDor.UI
{
    public class OpenMoreGames : MonoBehaviour
    {
        public void OnClicked()
        {
            Application.OpenURL("http://more-games.example/");
        }
    }
}
