/*
 * Asks for privacy-policy consent once and stores the answer in PlayerPrefs under "PP". With no
 * stored answer, it waits 2.5 seconds, downloads the policy text in the language chosen by the
 * ruLang flag and shows a native yes/no dialog. Accepting stores "accepted" and calls
 * FirebaseAnalytics.Init, which Awake also calls on later runs. Declining stores "canceled", which
 * matches neither branch in Awake, so the dialog is not shown again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class privacyDialog : MonoBehaviour
{
    private string title;
    private string yes;
    private string no;
    private string address;
    private string text;

    void Awake ()
    {
        // The empty default makes a missing key count as not yet asked.
        if (PlayerPrefs.GetString("PP", string.Empty) == string.Empty) 
        {
            StartCoroutine (ShowPP());
        } else if (PlayerPrefs.GetString("PP", string.Empty) == "accepted") {
            FirebaseAnalytics.Init();
            // Removes this component after one second once consent is known.
            Destroy(this, 1f);
        }
    }

    IEnumerator ShowPP ()
    {
        yield return new WaitForSeconds(2.5f);
        if (IO.data.ruLang)
        {
            title = "Политика Конфиденциальности";
            yes = "Принимаю";
            no = "Не принимаю";
            address = "http://lorlevia.example/rpc/pp_ru.html";
        } else 
        {
            title = "Privacy Policy";
            yes = "Accept";
            no = "Decline";
            address = "http://lorlevia.example/rpc/pp_en.html";
        }

        WWW www = new WWW(address);
        yield return www;

        // On a download error nothing is stored, so the dialog is tried again on the next run.
        if (www.error != null && www.error.ToString() != string.Empty)
        {
            Debug.Log(www.error.ToString());
            Destroy (this);
        } else 
        {
            text = www.text;
            AndroidDialog dialog = AndroidDialog.Create(title, text, yes, no);
            dialog.ActionComplete += OnDialogClose;
        }
    }

    private void OnDialogClose(AndroidDialogResult result)
        {
         // A result other than YES or NO leaves the key unset, so the question is asked again
         // later.
         switch (result) {
            case AndroidDialogResult.YES: 
            PlayerPrefs.SetString("PP", "accepted");
            FirebaseAnalytics.Init();
            break;
            
            case AndroidDialogResult.NO: 
            PlayerPrefs.SetString("PP", "canceled");
            break;
        }
        }
}
