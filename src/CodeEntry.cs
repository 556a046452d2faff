/*
 * Redeems text codes for extra tries. OKPressed rejects input that is empty or made only of
 * spaces, and for empty input it puts focus back on the field one frame later. CheckCode first
 * looks up a PlayerPrefs flag stored under the lower-cased code. If the flag is unset, it searches
 * GlobalVars.Instance.CodeList for a match, adds that entry's tries to Lives, sets the flag and
 * saves. StatusText shows success, already redeemed or invalid.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CodeEntry : MonoBehaviour {
    public InputField CodeField;
    public Button OKbutton;
    public Text StatusText;

    private string myCode;
    public Text TriesText;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void OnEnable() {
        StatusText.text = "Enter Code Above\n";
    }
	
    /// <summary>
    /// Waits one frame, then clears the selection before selecting the field again so that focus is
    /// reapplied.
    /// </summary>
    IEnumerator SelectNamefieldLater() {
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(CodeField.gameObject);
    }

    public void OKPressed() {
      myCode = CodeField.text;

      bool validName = false;
      if (myCode == string.Empty) {
        validName = false;
        StartCoroutine(SelectNamefieldLater());
      }
      else {
        // Any character other than a space makes the code valid, so "  a " passes and "   " fails.
        char[] characters = myCode.ToCharArray();
        for (int i=0; i<characters.Length; i++) {
          if (characters[i] != ' ') {
            validName = true;
          }
        }
      }


      if (validName) {
            CheckCode();
      } else {
          StatusText.text = "Code invalid\n\nPlease check the code and try again.";
      }
    }

    public void CheckCode() {
      bool codeFound = false;
      bool codeUsed = false;
      int triesToAdd = 0;
      // The redeemed flag is keyed by the code's lower-case form, as matching below uses it.
      int codeComplete = PlayerPrefs.GetInt(myCode.ToLower(), 0);
      if (codeComplete == 0) {
        for (int i=0; i<GlobalVars.Instance.CodeList.Count; i++) {
          // Only the input is lower-cased, so a CodeList entry matches only if it is stored in
          // lower case; "ABC" becomes "abc".
          if (myCode.ToLower() == GlobalVars.Instance.CodeList[i].code) {
            codeFound = true;
            // If several entries match, the tries of the last one win.
            triesToAdd = GlobalVars.Instance.CodeList[i].tries;
          }
        }
      } else {
        codeUsed = true;
      }

      if (codeFound) {
        GlobalVars.Instance.Lives += triesToAdd;
        TriesText.text = "TRIES\n" + GlobalVars.Instance.Lives;
        // Setting the flag sends any later entry of this code, in any letter case, to the
        // already-redeemed branch.
        PlayerPrefs.SetInt(myCode.ToLower(), 1);
        GlobalVars.Instance.SaveData();
        StatusText.text = "Congratulations!\n\nYou have earned\n" + triesToAdd + "\ntries!";
        GoogleAnalyticsController.reportCodeEntrySuccessEvent(myCode);
      }
      else if (codeUsed) {
        StatusText.text = "Code has already been redeemed.\n\nPlease try another code.";
      } else {
        StatusText.text = "Code invalid\n\nPlease check the code and try again.";
      }
    }
}
