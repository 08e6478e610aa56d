/*
 * Shows a promo banner for another app at most once per launch count. Start compares
 * IO.data.numLaunch with the count saved when a banner was last closed. If they match, the banner
 * is removed; otherwise GetPromoData posts this app's identifier and parses the reply into
 * PromoUnits. It then picks the first unit for a different, not yet dismissed app and starts
 * LoadBanner, which downloads the image and shows the panels. CloseBanner and GoPromoGame write
 * the dismissed app id and the launch count to PlayerPrefs, which both checks read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LorleviaPromo : MonoBehaviour
{

    public Image bannerImage;
    public Text promoText;
    public GameObject invPanel;
    public GameObject bannerContainer;

    public string imageURL;
    public string gameURL;
    public string promo_app_id;

    private int numLaunch;

    [Serializable]
    public class PromoUnit
    {
        public string app_id;
        public string text;
        public string img_url;
    }

    public List<PromoUnit> PromoUnits;

    void Start ()
    {
        numLaunch = IO.data.numLaunch;
        // If the key was never written, GetInt returns 0, so a launch count of 0 also hides the
        // banner.
        if ( numLaunch == PlayerPrefs.GetInt("last_num_launch") )
        {
            DeleteBanner();
        }
        else 
        {
            StartCoroutine( "GetPromoData" );
        }
        
    }
	
    void OnGUI()
    {   }

	IEnumerator GetPromoData ()
    {
        // Создаем экземпляр класса WWWForm и добавляем данные
        WWWForm query = new WWWForm();
        query.AddField("app_id", Application.identifier);
        // Создаем экземпляр класса WWW и передаем в конструктор адрес php сервера и данные формы
        WWW www = new WWW("http://promo-server.example/index.php?route=product/manufacturer", query);
        // Ждем ответ с сервера
        yield return www;
        // Проверяем ошибки если они есть то записываем в лог
        if (www.error != null && www.error.ToString() != String.Empty)
        {
            Debug.Log(www.error.ToString());
            // This error path destroys only this object; unlike DeleteBanner, it leaves the panels
            // as they are.
            Destroy(gameObject);
        }
        else
        {
            // Records are split on "</br>" and fields on ';' (app_id;text;img_url). Because empty
            // entries are dropped, an empty field shifts the later ones left: "a;;img;z" gives
            // text "img" and img_url "z".
            string[] str = www.text.Split(new string[] { "</br>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string el in str)
            {
                string[] arr = el.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Records with fewer than three fields are skipped, and fields past the third are
                // ignored.
                if (arr.Length < 3)
                    continue;
                PromoUnit unit = new PromoUnit();
                unit.app_id = arr[0];
                unit.text = arr[1];
                unit.img_url = arr[2];
                // New units are appended after any entries already in PromoUnits, so those earlier
                // entries are checked first.
                PromoUnits.Add (unit);
            }
            foreach(PromoUnit unit in PromoUnits)
            {
                // A nonzero PlayerPrefs value under the app id means CloseBanner already dismissed
                // it. The first unit that passes both tests wins.
                if (unit.app_id != Application.identifier && PlayerPrefs.GetInt(unit.app_id, 0) == 0) {
                    promo_app_id = unit.app_id;
                    imageURL = unit.img_url;
                    gameURL = "market://details?id=" + unit.app_id;
                    Debug.Log(gameURL);
                    promoText.text = unit.text;
                    StartCoroutine( "LoadBanner" );
                    break;
                }
                Debug.Log("No promo to show!");
            }
        }
    }

    IEnumerator LoadBanner ()
    {
        var newTex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
        // The sprite is built on newTex up front, so loading the downloaded image into that
        // texture changes what bannerImage shows.
        var newSprite = Sprite.Create( newTex, new Rect(0,0,512,512), new Vector2(0,0), 100.0f);
        bannerImage.sprite = newSprite;
        
        // The body runs once, since both the error path and the success path break.
        while(true)
        {
            WWW www = new WWW(imageURL);
            yield return www;
            if (!string.IsNullOrEmpty(www.error)) break;
            www.LoadImageIntoTexture(newTex);
            // The panels appear only once the image request has finished without an error.
            invPanel.SetActive(true);
            bannerContainer.SetActive(true);
            break;
        }
    }

    // уничтожение баннера
    public void DeleteBanner()
    {
        invPanel.SetActive(false);
        bannerContainer.SetActive(false);
        // Destroy takes effect at the end of the frame, so CloseBanner still gets to write its
        // PlayerPrefs values after this call.
        Destroy(gameObject);
    }

    public void CloseBanner()
    {
        DeleteBanner();
        PlayerPrefs.SetInt(promo_app_id, 1);
        // Saving the current count makes Start skip the banner until IO.data.numLaunch changes.
        PlayerPrefs.SetInt("last_num_launch", IO.data.numLaunch);
    }

    public void GoPromoGame()
    {
        Application.OpenURL( gameURL );
        CloseBanner();
    }
    
}
