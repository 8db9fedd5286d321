/*
 * Shows a paged gallery of other slot apps. A cached list of records is read from moreslots.dat in
 * the persistent data folder. Then the GameSparks property with short code MORE_SLOTS is
 * requested, and each nested GSData entry becomes a record. The fresh records are merged into the
 * cached list by position, picture files for vanished keys are deleted, and the file is rewritten
 * when anything changed. Active records whose AppId differs from the running bundle identifier
 * form the list that Prev and Next page through, and each shown record's picture is cached as a
 * .pc file and displayed from disk.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using TMPro;

using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class CMoreSlots : MonoBehaviour
{
//  SERIALIZABLE_FIELD:
    public GameObject           WaitTextObject;
    public TextMeshProUGUI      ShowNumCurrentSlotText;
    public TextMeshProUGUI      SelSlotNameText;
    public Button          PrevButton;
    public Button          NextButton;
    public Button          DownloadButton;
    public RawImage        ScreenSlotImage;
    public GameObject      RootMoreSlotObjects;
    public ScrollRect      HistoryPage;
    public int             HistoryPanelOffsetY = 500;
    public AudioClip       ButtonClick;
    public AudioClip       BackClose;
    public float           ExitTimeout                = 1.0f;
//  PRIVATE_FIELD:
    private AudioSource         m_Audio;

    /// <summary>
    /// Records parsed from the latest GameSparks response; they serve only as the source merged
    /// into StoreMoreSlotList.
    /// </summary>
    private List<StoreMoreSlotRec>    GameSparkStoreMoreSlotList;
    /// <summary>
    /// Persisted list, read from and written to moreslots.dat; the gallery is filtered from it, and
    /// picture URLs are looked up in it.
    /// </summary>
    private List<StoreMoreSlotRec>    StoreMoreSlotList;
    /// <summary>
    /// Filtered subset shown to the user; SelectedIndexSlot indexes into it and starts at -1, so
    /// the first SelectedSlot(1) lands on index 0.
    /// </summary>
    private List<StoreMoreSlotRec>    VisualStoreMoreSlotList;
    private StoreMoreSlotRec          SelectedSlotRec;
    private int                       SelectedIndexSlot;

    /////////////////////////////////////////////////////////////////////////////////////

    // Методы интерфейса MonoBehavior
    void Start()
    {
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        SelectedSlotRec   = null;
        SelectedIndexSlot = -1;
        GameSparkStoreMoreSlotList = new List<StoreMoreSlotRec>();
        StoreMoreSlotList          = new List<StoreMoreSlotRec>();
        VisualStoreMoreSlotList    = new List<StoreMoreSlotRec>();

        if (ShowNumCurrentSlotText != null)
        ShowNumCurrentSlotText.gameObject.SetActive(false);
        if (SelSlotNameText != null)
        SelSlotNameText.gameObject.SetActive(false);

        if (PrevButton != null)
        PrevButton.interactable = false;
        if (NextButton != null)
        NextButton.interactable = false;
        if (DownloadButton != null)
        DownloadButton.interactable = false;
        if (ScreenSlotImage != null)
        ScreenSlotImage.gameObject.SetActive(false);

        // A missing or unreadable cache leaves StoreMoreSlotList empty; a deserialize failure is
        // only logged, so startup still goes on to the network request.
        if (File.Exists(Application.persistentDataPath + "/moreslots.dat"))
        {
            BinaryFormatter bf      = new BinaryFormatter();
            using (FileStream file  = File.Open(Application.persistentDataPath + "/moreslots.dat", FileMode.Open))
            {
                try
                {
                    this.StoreMoreSlotList  = (List<StoreMoreSlotRec>) bf.Deserialize(file);
                }
                catch (Exception e)
                {
                    Debug.Log("ERROR LOAD FILE moreslots.dat " + e.Message);
                }
            }
        }

        // Must run after the cache is loaded, because parsing copies earlier picture URLs out of
        // StoreMoreSlotList through GetPicUrlFromStoreList.
        this.RequestGameSparkData();
    }

    private void RequestGameSparkData()
    {
        // If the request fails, the interface is still built from the cached list alone, without
        // any sync or save.
        new GetPropertyRequest().SetPropertyShortCode("MORE_SLOTS")
            .Send((response) => 
            {
                if (!response.HasErrors)
                {
                    this.ParseGameSparkData(response.Property);
                }
                else
                {
                    this.ParseGameSparkDataEnded();
                }
        });
    }

    private void ParseGameSparkData(GSData Property)
    {
        foreach (KeyValuePair<string, object> entry in Property.BaseData)
        {
            // Only nested GSData values are treated as slot records, and other top-level values
            // are skipped; a missing key leaves false for ACTIVE and an empty string for the
            // others.
            if (entry.Value.GetType() == typeof(GSData))
            {
                bool    bActive     = false;
                string  sNetUrl     = string.Empty;
                string  sFileNameKey= string.Empty;
                string  sAppId      = string.Empty;
                GSData  EntryData   = (entry.Value as GSData);

                if (EntryData.ContainsKey("ACTIVE"))
                {
                    bActive = GetPropertyBool(EntryData, "ACTIVE");
                }
                if (EntryData.ContainsKey("STORE_URL"))
                {
                    sNetUrl = EntryData.GetString("STORE_URL");
                }
                if (EntryData.ContainsKey("PIC_FILENAME_KEY"))
                {
                    sFileNameKey = EntryData.GetString("PIC_FILENAME_KEY");
                }
                if (EntryData.ContainsKey("APP_ID"))
                {
                    sAppId = EntryData.GetString("APP_ID");
                }
                StoreMoreSlotRec NewRec = new StoreMoreSlotRec();
                NewRec.Name         = entry.Key;
                NewRec.Active       = bActive;
                NewRec.AppId        = sAppId;
                NewRec.FileNameKey  = sFileNameKey;
                NewRec.NetUrl       = sNetUrl;
                // PicUrl is carried over from the cached record with the same FileNameKey, so the
                // sync below does not see a change only because the server sends no picture URL;
                // for a new key it is empty.
                NewRec.PicUrl       = this.GetPicUrlFromStoreList(sFileNameKey);
                this.GameSparkStoreMoreSlotList.Add(NewRec);
            }
        }

        this.SyncLocalDataWithGameSparkData();
        this.ParseGameSparkDataEnded();
    }

    private void ParseGameSparkDataEnded()
    {
        this.FillVisualStoreMoreSlotList();
        this.BuildInterface();
    }

    /// <summary>
    /// Merges by list position, not by key: cached record i is overwritten with server record i
    /// when any field differs, extra server records are appended, and cached records past the
    /// server count are removed because their IsSync stays false. For example, cache [A,B,C] and
    /// server [A,C] give [A,C], with slot 1 overwritten by C and the old index 2 dropped. A picture
    /// file is deleted only when its key appears nowhere in the server list.
    /// </summary>
    private void SyncLocalDataWithGameSparkData()
    {
        // Проверим что нет удаленных записей
        bool bNeedSave = false;
        foreach (var MainStoreRec in StoreMoreSlotList)
        {
            // Clearing IsNeedLoadPic makes every cached record request its downloadable again the
            // first time it is shown in this session.
            MainStoreRec.IsSync       = false;
            MainStoreRec.IsNeedLoadPic= false;
            bool bFind = false;
            foreach (var NewRec in GameSparkStoreMoreSlotList)
            {
                if (MainStoreRec.FileNameKey == NewRec.FileNameKey)
                {
                    bFind = true;
                }
            }
            if (!bFind)
            {
                string DestFileName = Application.persistentDataPath + "/" + MainStoreRec.FileNameKey + ".pc";
                if (File.Exists(DestFileName))
                {
                    File.Delete(DestFileName);
                }
            }
        }

        for (int i = 0; i < GameSparkStoreMoreSlotList.Count; i++)
        {
            StoreMoreSlotRec NewRec = GameSparkStoreMoreSlotList[i];

            if (i < StoreMoreSlotList.Count)
            {
                StoreMoreSlotRec MainStoreRec = StoreMoreSlotList[i];

                if (    MainStoreRec.Name           != NewRec.Name
                    ||  MainStoreRec.Active         != NewRec.Active
                    ||  MainStoreRec.AppId          != NewRec.AppId
                    ||  MainStoreRec.FileNameKey    != NewRec.FileNameKey
                    ||  MainStoreRec.NetUrl         != NewRec.NetUrl
                    ||  MainStoreRec.PicUrl         != NewRec.PicUrl)
                {
                    MainStoreRec.Name       = NewRec.Name;
                    MainStoreRec.Active     = NewRec.Active;
                    MainStoreRec.AppId      = NewRec.AppId;
                    MainStoreRec.FileNameKey= NewRec.FileNameKey;
                    MainStoreRec.NetUrl     = NewRec.NetUrl;
                    MainStoreRec.PicUrl     = NewRec.PicUrl;

                    bNeedSave = true;
                }

                MainStoreRec.IsSync = true;
            }
            else
            {
                NewRec.IsSync = true;
                StoreMoreSlotList.Add(NewRec);
                bNeedSave = true;
            }
        }

        // Walks backwards so that RemoveAt does not shift records that are still to be visited.
        for (int i = StoreMoreSlotList.Count-1; i >= 0; i--)
        {
            StoreMoreSlotRec MainStoreRec = StoreMoreSlotList[i];

            if (!MainStoreRec.IsSync)
            {
                StoreMoreSlotList.RemoveAt(i);
                bNeedSave = true;
            }
        }

        if (bNeedSave)
        {
            this.SaveStoreMoreSlotList();
        }
    }

    /// <summary>
    /// Overwrites moreslots.dat with the whole persisted list; it runs after a sync that changed
    /// something and after each successful picture download.
    /// </summary>
    private void SaveStoreMoreSlotList()
    {
        BinaryFormatter bf      = new BinaryFormatter();
        FileStream      file    = File.Create(Application.persistentDataPath + "/moreslots.dat");
        bf.Serialize(file, StoreMoreSlotList);
        file.Close();
    }

    private string GetPicUrlFromStoreList(string Key)
    {
        string sResult = string.Empty;
        foreach (var Rec in StoreMoreSlotList)
        {
            if (Rec.FileNameKey == Key)
            {
                sResult = Rec.PicUrl;
                break;
            }
        }
        return sResult;
    }

    /// <summary>
    /// Downloads an image, re-encodes it as PNG into DestFileName, stores SourceUrl as the selected
    /// record's PicUrl, and then saves the list, so a later visit can compare URLs. On a download
    /// error nothing is written and any old file stays. The temporary texture is destroyed in both
    /// cases.
    /// </summary>
    IEnumerator LoadOneImageFromGameSpark(string SourceUrl, string DestFileName)
    {
        Texture2D texture     = new Texture2D(2,2);
        WWW       tw          = new WWW(SourceUrl);
        yield return tw;

        tw.LoadImageIntoTexture(texture);
        bool hasError = (tw.error != null);
        tw.Dispose();
        tw = null;

        if (!hasError)
        {
            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(DestFileName, bytes);
            SelectedSlotRec.PicUrl = SourceUrl;
            this.SaveStoreMoreSlotList();
        }
        else
        {
            Debug.Log("ERROR LOAD FILE " + SourceUrl);
        }
        UnityEngine.Object.Destroy(texture);
    }

    private bool GetPropertyBool(GSData Property, string PropertyName)
    {
        // A null result, as when the value is absent, is treated as false.
        bool? BoolValue = Property.GetBoolean(PropertyName);
        if (BoolValue == null) BoolValue = false;
        return (bool)BoolValue;
    }

    private void FillVisualStoreMoreSlotList()
    {
        // Hides inactive entries and the running app itself, by comparing AppId with the bundle
        // identifier.
        string ThisAppId = this.GetThisSlotAppId();

        foreach (var Rec in this.StoreMoreSlotList)
        {
            if (Rec.Active && Rec.AppId != ThisAppId)
            {
                VisualStoreMoreSlotList.Add(Rec);
            }
        }
    }

    private void BuildInterface()
    {
        if (WaitTextObject != null) WaitTextObject.gameObject.SetActive(false);

        // From the initial index of -1, a step of +1 selects the first visible record; with an
        // empty list nothing is selected and the controls stay disabled.
        this.SelectedSlot(1);
    }

    public void OnExitButtonClick()
    {
        m_Audio.PlayOneShot(BackClose);
        // The close sound starts at once, and the Lobby scene loads only after ExitTimeout
        // seconds.
        StartCoroutine(DelayAction(ExitTimeout, () => {
            SceneManager.LoadScene("Lobby");
        }));
    }
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    public void OnPrevButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        this.SelectedSlot(-1);
    }

    public void OnNextButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        this.SelectedSlot(1);
    }

    public void OnDownloadButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);
        // Opens the store URL of the record shown now; the button turns interactable only once a
        // record has been displayed.
        if (StoreMoreSlotList != null)
        {
            Application.OpenURL(this.SelectedSlotRec.NetUrl);
        }
    }

    /// <summary>
    /// Moves the selection by Sign (+1 or -1) only when the result stays inside the visible list;
    /// steps out of range are ignored. The first time a record is shown, navigation and download
    /// are disabled while its downloadable URL is requested. IsNeedLoadPic is then set whatever the
    /// outcome, so later visits read straight from the .pc file.
    /// </summary>
    private void SelectedSlot(int Sign)
    {
        if (SelectedIndexSlot + Sign >= 0 && SelectedIndexSlot + Sign < VisualStoreMoreSlotList.Count)
        {
            SelectedIndexSlot += Sign;
            this.SelectedSlotRec = VisualStoreMoreSlotList[SelectedIndexSlot];

            if (!this.SelectedSlotRec.IsNeedLoadPic)
            {
                if (PrevButton != null)
                PrevButton.interactable = false;
                if (NextButton != null)
                NextButton.interactable = false;
                if (DownloadButton != null)
                DownloadButton.interactable = false;

                new GetDownloadableRequest().SetShortCode(SelectedSlotRec.FileNameKey).Send((response_file) => 
                {
                    SelectedSlotRec.IsNeedLoadPic = true;
                    if (!response_file.HasErrors)
                    {
                        bool bNeedLoadPic  = false;

                        // Compares the stored and new URLs only up to their first '?', so a change
                        // in the query alone does not trigger a download: a/x.png?t=1 and
                        // a/x.png?t=2 match, but b/x.png?t=1 does not. If either URL lacks '?',
                        // this test never asks for a download.
                        int pic_url_pos = SelectedSlotRec.PicUrl.IndexOf("?");
                        int response_pos= response_file.Url.IndexOf("?");

                        if (pic_url_pos != -1 && response_pos != -1 && SelectedSlotRec.PicUrl.Substring(0, pic_url_pos) != response_file.Url.Substring(0, response_pos))
                        {
                            bNeedLoadPic = true;
                        }

                        // A missing cached file forces a download whatever the URL comparison
                        // gave.
                        string SupposeFileName = Application.persistentDataPath + "/" + SelectedSlotRec.FileNameKey + ".pc";
                        if (!File.Exists(SupposeFileName))
                        {
                            bNeedLoadPic = true;
                        }

                        if (bNeedLoadPic)
                        {
                            StartCoroutine(this.NeedLoadImageFromGameSpark(response_file.Url));
                        }
                        else
                        {
                            this.LoadImageFromFile();
                        }
                    }
                    else
                    {
                        // On a request error the existing file, if any, is shown without a retry.
                        this.LoadImageFromFile();
                    }
                });
            }
            else
            {
                this.LoadImageFromFile();
            }
        }
    }

    /// <summary>
    /// Waits for the download coroutine to finish before displaying, so LoadImageFromFile reads the
    /// newly written file.
    /// </summary>
    private IEnumerator NeedLoadImageFromGameSpark(string PicUrl)
    {
        yield return StartCoroutine(this.LoadOneImageFromGameSpark(
            PicUrl, Application.persistentDataPath + "/" + SelectedSlotRec.FileNameKey + ".pc"));
        this.LoadImageFromFile();
    }

    /// <summary>
    /// Shows the cached picture of the selected record if its file exists, then re-enables the
    /// controls; Prev is off at index 0 and Next at the last index.
    /// </summary>
    private void LoadImageFromFile()
    {
        // ВЫВОДИМ ЗАГРУЖЕННУЮ КАРТИНКУ
        ScreenSlotImage.gameObject.name = "ScreenSlotImage_" + SelectedSlotRec.FileNameKey;
        string DestFileName = Application.persistentDataPath + "/" + SelectedSlotRec.FileNameKey + ".pc";
        if (File.Exists(DestFileName))
        {
            byte[] bytes    = File.ReadAllBytes(DestFileName);
            Texture2D tex   = new Texture2D(2,2);
            tex.LoadImage(bytes);
            // The previous texture is destroyed before it is replaced, so each new selection does
            // not leave an unused texture in memory.
            UnityEngine.Object.Destroy(ScreenSlotImage.texture);
            ScreenSlotImage.texture = tex;
            ScreenSlotImage.texture.wrapMode = TextureWrapMode.Clamp;
        }

        if (PrevButton != null)
        PrevButton.interactable = SelectedIndexSlot == 0 ? false : true;
        if (NextButton != null)
        NextButton.interactable = SelectedIndexSlot == VisualStoreMoreSlotList.Count-1 ? false : true;
        if (DownloadButton != null)
        DownloadButton.interactable = true;
        if (ShowNumCurrentSlotText != null)
        ShowNumCurrentSlotText.gameObject.SetActive(true);
        if (SelSlotNameText != null)
        SelSlotNameText.gameObject.SetActive(true);
        if (ScreenSlotImage != null)
        ScreenSlotImage.gameObject.SetActive(true);

        // Shows a one-based position, for example "2 / 5" for index 1 of five visible records.
        if (ShowNumCurrentSlotText != null)
        ShowNumCurrentSlotText.text = (SelectedIndexSlot+1).ToString() + " / " + VisualStoreMoreSlotList.Count;
        if (SelSlotNameText != null)
        SelSlotNameText.text = this.SelectedSlotRec.Name;
    }

    private string GetThisSlotAppId()
    {
        // The running app's identifier, matched against each record's AppId to exclude it from the
        // gallery.
        return Application.bundleIdentifier;
    }
}
