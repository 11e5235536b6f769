/*
 * Runs the game loop within one scene: it loads saved progress on Start, switches UI panels
 * between title, menu, event and result states, and hands a random event that fits the player's
 * level to EventManager. Love points set the level through a cubic threshold, and the heart gauge
 * shows progress between the previous and next thresholds. GaugeEvent plays point effects and
 * animates the gauge, wrapping it at each level-up, while SaveState writes progress to
 * PlayerPrefs. Awake must find every named UI object before Start uses them, and LoadState must
 * run before SaveState because only LoadState assigns the storage keys.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class Manager : MonoBehaviour {
    private EventManager eventManager;
    private SoundManager soundManager;

    [HideInInspector]
    public int playerLevel = 1;
    public int scene;
    public int areaNum;
    public int eventNum;
    public string degree=" 无名少女 ";
    public int lovePoint = 0;
    public int lovePointMax;
    public int playerLevelMax;
    public int nextPoint;
    public int nextPointBefore;
    public string charaName;
    public string playerName;
    /// <summary>
    /// Minimum level for each area; its length sets how many AreaButtonN objects Awake looks up,
    /// with index 0 matching AreaButton1 and sheet 0.
    /// </summary>
    public int[] areaLv;
    public GameObject pointEf;
    public GameObject heartEf;
    public GameObject flashEf;
    /// <summary>
    /// Love points represented by one flying point effect; PointEffect divides the awarded points
    /// by this value.
    /// </summary>
    public int effectRatio;

    public int reviewSwitch;
    /// <summary>
    /// Counts title visits from 0 up to AdNum - 1, and the interstitial shows only when a visit
    /// finds it at 0; starting at 1 means the first title screen shows none.
    /// </summary>
    private int AdCount = 1;
    /// <summary>
    /// Index into graBannerImg, advanced before use on each title visit, so the first title shows
    /// entry 2 and then 0, 1 and 2 repeat.
    /// </summary>
    private int graBannerNum = 1;

    
    /// <summary>
    /// A non-zero value forces this event ID in EventSelect.
    /// </summary>
    public int debugID;
    string lovePointKey;
    string playerLevelKey;
    string playerNameKey;
    string reviewSwitchKey;

    GameObject uiMessage;
    GameObject uiTitle;
    GameObject uiMenu;
    GameObject[] areaButton;
    GameObject uiResult;
    GameObject uiHeader;
    SpriteRenderer eventManagerSp;

    Image heartGauge;
    Text headerLvText;
    Text headerPointText;
    Text sampleNameText;
    InputField inputField;
    public int AdNum;
    public bool webEvent;
    Image graBanner;
    public Sprite[] graBannerImg;

    void Awake(){
        // GameObject.Find only returns active objects, so these lookups must run here, before
        // sceneChange deactivates any panels, and each name must match a scene object exactly.
        StartCoroutine(LoadAd());
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        eventManager = GameObject.Find("EventManager").GetComponent<EventManager>();
        this.uiMessage = GameObject.Find("Message");
        this.uiTitle = GameObject.Find("Title");
        this.uiMenu = GameObject.Find("Menu");
        this.uiResult = GameObject.Find("Result");
        this.uiHeader = GameObject.Find("Header");
        this.graBanner = GameObject.Find("GraBannerButton").GetComponent<Image>();
        this.eventManagerSp = eventManager.GetComponent<SpriteRenderer>();

        // One button per areaLv entry, named AreaButton1 upward.
        areaButton = new GameObject[areaLv.Length];
        for (int i = 0; i < areaLv.Length; i++){
            areaButton[i] = GameObject.Find("AreaButton" + (i+1));
        }
        heartGauge = GameObject.Find("HeartGauge").GetComponent<Image>();
        headerLvText = GameObject.Find("LevelNumText").GetComponent<Text>();
        headerPointText = GameObject.Find("PointNumText").GetComponent<Text>();
        sampleNameText = GameObject.Find("SampleName").GetComponent<Text>();
        inputField = GameObject.Find("InputField").GetComponent<InputField>();
    }

    /// <summary>
    /// Shows the large activity indicator, waits a tenth of a second, then requests an interstitial
    /// with these keys; AdCounter shows it later.
    /// </summary>
    IEnumerator LoadAd()
    {
        string apiKey = string.Empty;
        string spotId = string.Empty;
        
        //Android
        apiKey = "YOUR_NEND_API_KEY";
        spotId = "YOUR_NEND_SPOT_ID";


        Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator ();
        yield return new WaitForSeconds (0.1f);
        NendAdInterstitial.Instance.Load (apiKey, spotId);
    }


    void Start () {
        // LoadState must come before sceneChange and any gauge use, because it assigns the keys,
        // level and thresholds those depend on.
        LoadState();
        sceneChange(0);
        soundManager.BGMPlay(1);
	}

    public void GameStartButton(){
        soundManager.SEPlay(1);
        sceneChange(1);
    }

    /// <summary>
    /// Area button handlers: each sets the 1-based area number, and EventSelect uses it to read
    /// sheets[areaNum - 1].
    /// </summary>
    public void AreaStart_1(){
        areaNum = 1;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_2(){
        areaNum = 2;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_3(){
        areaNum = 3;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_4(){
        areaNum = 4;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_5(){
        areaNum = 5;
        EventSelect();
        soundManager.SEPlay(1);
    }


    public void NameInput(){
        soundManager.SEPlay(1);
        // An empty field keeps the current name and skips saving; otherwise the new name is saved
        // at once.
        if (inputField.text == string.Empty){
            sampleNameText.text = "「" + playerName + "」被称作   ";
        }else{
            playerName = inputField.text;
            SaveState();
            sampleNameText.text = "「" + playerName+"」被称作   ";
        }
    }

    /// <summary>
    /// Copies the current area's events whose inclusive LvMin..LvMax range contains playerLevel to
    /// the front of ids and addPoints, then picks one uniformly. Example: at level 3, with events
    /// ranged 1–2, 1–5 and 3–9, eventCount is 2 and one of the last two is chosen.
    /// </summary>
    void EventSelect(){
        var Entity = this.eventManager.entityEventList;
        int eventCount = 0;
        int[] ids = new int[Entity.sheets[areaNum - 1].list.Count];
        int[] addPoints = new int[Entity.sheets[areaNum - 1].list.Count];
        for (int i = 0; i < Entity.sheets[areaNum - 1].list.Count; i++){
            if (playerLevel >= Entity.sheets[areaNum - 1].list[i].LvMin && playerLevel <= Entity.sheets[areaNum - 1].list[i].LvMax) {
                ids[eventCount] = Entity.sheets[areaNum - 1].list[i].eventID;
                addPoints[eventCount] = Entity.sheets[areaNum - 1].list[i].lovePoint;
                eventCount++;
            }
        }
        // Integer Random.Range excludes its upper bound, so the index stays within the eventCount
        // slots that were filled.
        int randomNum = UnityEngine.Random.Range(0, eventCount);
        eventNum = ids[randomNum];
        this.eventManager.addlovePoint = addPoints[randomNum];
        // The debug override replaces only the event ID; the love-point reward still comes from
        // the random pick.
        if (debugID != 0){
            eventNum = debugID;
        }
        this.eventManager.EventStart();
   }

    /// <summary>
    /// 0 is title, 1 the area menu, 2 an event and 3 the result; each case sets which of the five
    /// panels is active, and any other value changes nothing.
    /// </summary>
    public void sceneChange(int sceneNum){
		switch (sceneNum) {
		    case 0:
		        scene = 0;
		        Debug.Log ("TitleScene");
                Sprite titleImg = Resources.Load<Sprite>("img/title");
                eventManagerSp.sprite = titleImg;
                this.uiMessage.SetActive(false);
                this.uiTitle.SetActive(true);
                this.uiMenu.SetActive(false);
                this.uiResult.SetActive(false);
                this.uiHeader.SetActive(false);
                // Each title visit counts toward the interstitial and rotates the banner, so
                // graBannerImg needs at least three sprites.
                AdCounter();
                graBannerNum++;
                if (graBannerNum > 2){
                    graBannerNum = 0;
                }
                graBanner.sprite = graBannerImg[graBannerNum];
                break;
            case 1:
                    scene = 1;
                    Debug.Log("MenuScene");
                    Sprite menuImg = Resources.Load<Sprite>("img/menu");
                    for (int i = 0; i < areaLv.Length; i++){
                        // An area unlocks once playerLevel reaches its areaLv entry.
                        if (areaLv[i] <= playerLevel){
                            areaButton[i].SetActive(true);
                        }else{
                            areaButton[i].SetActive(false);
                        }
                    }
                    eventManagerSp.sprite = menuImg;
                    this.uiMessage.SetActive(false);
                    this.uiTitle.SetActive(false);
                    this.uiMenu.SetActive(true);
                    this.uiResult.SetActive(false);
                    this.uiHeader.SetActive(true);
                break;
            case 2:
                    scene = 2;
                    Debug.Log("EventScene");
                    this.uiMessage.SetActive(true);
                    this.uiTitle.SetActive(false);
                    this.uiMenu.SetActive(false);
                    this.uiResult.SetActive(false);
                    this.uiHeader.SetActive(false);
                break;
            case 3:
                    scene = 3;
                    Debug.Log("ResultScene");
                    this.uiMessage.SetActive(false);
                    this.uiTitle.SetActive(false);
                    this.uiMenu.SetActive(false);
                    this.uiResult.SetActive(true);
                    this.uiHeader.SetActive(true);
                
                    eventManager.reviweButtonBonus.SetActive(false);
                    eventManager.reviweButton.SetActive(false);
                break;
            default:
                break;

            }
	}
    /// <summary>
    /// Each value is stored under the key LoadState assigned; the name is stored as Base64 of its
    /// UTF-16 bytes, which LoadState reverses.
    /// </summary>
    public void SaveState(){
        PlayerPrefs.SetInt(lovePointKey, lovePoint);
        PlayerPrefs.Save();

        PlayerPrefs.SetInt(playerLevelKey, playerLevel);
        PlayerPrefs.Save();

        PlayerPrefs.SetInt(reviewSwitchKey, reviewSwitch);
        PlayerPrefs.Save();

        string saveString = Convert.ToBase64String(Encoding.Unicode.GetBytes(playerName));
        PlayerPrefs.SetString(playerNameKey, saveString);
        PlayerPrefs.Save();
    }

    void LoadState(){
        this.lovePointKey = "lovepoint";
        this.lovePoint = PlayerPrefs.GetInt(this.lovePointKey, 0);

        this.playerLevelKey = "playerlevel";
        this.playerLevel = PlayerPrefs.GetInt(this.playerLevelKey, 1);

        this.reviewSwitchKey = "reviewSwitch";
        this.reviewSwitch = PlayerPrefs.GetInt(this.reviewSwitchKey, 0);

        this.playerNameKey = "playername";
        // The default is the encoded inspector name, so a first run decodes back to that name.
        string loadString = PlayerPrefs.GetString(this.playerNameKey, Convert.ToBase64String(Encoding.Unicode.GetBytes(playerName)));
        playerName = Encoding.Unicode.GetString(Convert.FromBase64String(loadString));
        // Recomputes the thresholds for the loaded level and refreshes the gauge and header.
        NextPointSet();
    }

    /// <summary>
    /// The threshold for level n is n³ + n + 8, and nextPointBefore is the same value for n - 1, or
    /// 0 at level 1. Example: level 2 gives nextPoint 18 and nextPointBefore 10.
    /// </summary>
    public void LevelUpComboCheck(){
        Debug.Log("LevelUpComboCheck");
        nextPoint = playerLevel * playerLevel * playerLevel + (playerLevel + 8);
        int playerLevelBefore = playerLevel - 1;
        if (playerLevel > 1) {
            nextPointBefore = playerLevelBefore * playerLevelBefore * playerLevelBefore + (playerLevelBefore + 8);
        }else{
            nextPointBefore = 0;
        }
    }

    public void NextPointSet(){
        Debug.Log("NextPointSet");
        LevelUpComboCheck();
        // The fill is progress within the current level: at level 2 with 14 points, (14 - 10) /
        // (18 - 10) = 0.5.
        float pointNow = lovePoint - nextPointBefore;
        float pointHi = nextPoint - nextPointBefore;
        float GaugeRatio = pointNow / pointHi;
        heartGauge.fillAmount = GaugeRatio;
        HeaderTextReload();
    }

    public void HeaderTextReload(){
        headerLvText.text = playerLevel.ToString();
        headerPointText.text = lovePoint.ToString() + "/" + nextPoint.ToString();
    }

    //Gauge
    public void GaugeEvent(int AddPoint){
        // The target ratio can exceed 1 when the award crosses a threshold, and GaugeAnim wraps
        // it. Example: level 1 with 8 points and an award of 5 gives 13 / 10 = 1.3. lovePoint and
        // playerLevel are not changed here; the coroutines receive copies.
        int nextLv = this.playerLevel;
        float pointNow = lovePoint + AddPoint - nextPointBefore;
        float pointHi = nextPoint - nextPointBefore;
        float ratio = pointNow / pointHi;
        StartCoroutine(PointEffect(AddPoint));
        StartCoroutine(GaugeAnim(ratio, nextLv, AddPoint, this.lovePoint));
    }

    IEnumerator PointEffect(int AddPointNum)
    {
        // One effect per effectRatio points, clamped to 1..50 and spaced so the series spans about
        // a second: 25 points at ratio 5 gives 5 effects 0.2 s apart.
        int instantiateNum = AddPointNum / effectRatio;
        if (instantiateNum >= 50) {
            instantiateNum = 50;
        }
        if (instantiateNum < 1) {
            instantiateNum = 1;
        }
        float effectSpeed = 1f / instantiateNum;
        for (int i = 0; i < instantiateNum; i++) {
            soundManager.SEPlay(3);
            float randPosX = UnityEngine.Random.Range(-0.5f, 0.5f);
            float randPosY = UnityEngine.Random.Range(-0.5f, 0.5f);
            Instantiate(pointEf, new Vector2(randPosX, randPosY), transform.rotation);
            // The flash sits 0.4 above each point effect and is removed after 0.6 s.
            GameObject InstClone = Instantiate(flashEf, new Vector2(randPosX, randPosY + 0.4f), transform.rotation) as GameObject;
            Destroy(InstClone, 0.6f);
            yield return new WaitForSeconds(effectSpeed);
        }
    }

    IEnumerator GaugeAnim(float nextGauge, int levelNum, int AddPointNow, int lovePointNow)
    {
        // After a one-second delay, the fill rises by a fixed step of one tenth of the initial gap
        // every 0.1 s until it reaches the target.
        yield return new WaitForSeconds(1f);
        float addAmount = (nextGauge - heartGauge.fillAmount) * 0.1f;
        while (nextGauge > heartGauge.fillAmount){
            heartGauge.fillAmount += addAmount;
            yield return new WaitForSeconds(0.1f);
            // When the fill reaches full, it restarts at 0 and the target is recomputed against
            // the next level's thresholds using the same total points; continuing the example,
            // level 2 gives (13 - 10) / (18 - 10) = 0.375. The step size stays the one from the
            // first level, and only the local levelNum changes.
            if (heartGauge.fillAmount >= 1){
                heartGauge.fillAmount = 0;
                Debug.Log("UP!!!!!!!");
                levelNum++;
                int nextPointNow = levelNum * levelNum * levelNum + (levelNum + 8);
                int plLvBefore = levelNum - 1;
                int nextPointBeforeNow = plLvBefore * plLvBefore * plLvBefore + (plLvBefore + 8);
                float pointNow = lovePointNow + AddPointNow - nextPointBeforeNow;
                float pointHi = nextPointNow - nextPointBeforeNow;
                nextGauge = pointNow / pointHi;
                Debug.Log("nextGauge"+nextGauge);
                Debug.Log("addAmount" + addAmount);
            }

        }
    }
    public void LvupEffect(){
        // Started by name, so this string must match the coroutine method's name.
        StartCoroutine("LvupEffectCount");
    }

    IEnumerator LvupEffectCount() {
        // Spawns level + 10 hearts, at most 50, spread over about a second: level 5 gives 15
        // hearts about 0.067 s apart, each removed after 0.6 s.
        float effectLevel = this.playerLevel + 10;
        if (effectLevel >= 50){
            effectLevel = 50;
        }
        for (int i = 0; i < effectLevel; i++){
            float timeRatio = 1f / effectLevel;
            float randPosX = UnityEngine.Random.Range(-1f, 1f);
            float randPosY = UnityEngine.Random.Range(-2f, 2f);
            GameObject InstClone = Instantiate(heartEf, new Vector2(randPosX, randPosY), transform.rotation) as GameObject;
            Destroy(InstClone, 0.6f);
            yield return new WaitForSeconds(timeRatio);
        }
    }

    void AdCounter(){
        // Shows the interstitial when the counter is 0, then advances it and wraps it to 0 on
        // reaching AdNum. With AdNum 3 and the starting value 1, the ad appears on the third title
        // visit and on every third visit after that.
        if (AdCount == 0) {
            NendAdInterstitial.Instance.Show();
        }
        AdCount++;
        if (AdCount >= AdNum){
            AdCount = 0;
        }
    }

    public void Twitter(){
        // Marks that an external page is being opened, then URL-escapes a message holding the
        // level and the current event text and inserts it into the share link's text parameter.
        webEvent = true;
        var Url = "https://twitter.com/intent/tweet?&text={0}";
        var escapeURL = WWW.EscapeURL( 
          " 我的第" + 
          this.playerLevel + 
          "  " +
          eventManager.messageText.text + 
          "』 https://store.example/apps/details?id=com.example.om #俺メイ");
        Url = string.Format(Url, escapeURL);
        Application.OpenURL(Url);
    }

    /// <summary>
    /// The store page always opens, but reviewSwitch, which is saved with the rest, grants the 300
    /// points only once. Points are clamped to lovePointMax, then the level rises while points
    /// reach nextPoint and playerLevelMax allows, and the threshold is recomputed at each step.
    /// From level 1 with 0 points, the 300 points pass 10, 18, 38, 76, 138 and 230 and stop below
    /// 358, at level 7.
    /// </summary>
    public void ReviewBonus(){
        Application.OpenURL("https://store.example/apps/details?id=com.example.om");
        if(reviewSwitch == 0){
            lovePoint += 300;
            reviewSwitch = 1;
            if (lovePoint > lovePointMax) {
                lovePoint = lovePointMax;
            }
            while (lovePoint >= nextPoint && this.playerLevel < this.playerLevelMax)
            {
                if (this.playerLevel < this.playerLevelMax) {
                    this.playerLevel += 1;
                    LevelUpComboCheck();
                }
            }
            NextPointSet();
            SaveState();
        }
    }
    public void Review()
    {
        Application.OpenURL("https://store.example/apps/details?id=com.example.om");
    }
    public void GraBanner()
    {
        // Opens the store page for whichever banner sprite the last title visit selected: index 0,
        // 1 or 2.
        if(graBannerNum == 0){
            Application.OpenURL("https://store.example/apps/details?id=com.example.at");
        }
        if (graBannerNum == 1)
        {
            Application.OpenURL("https://store.example/apps/details?id=com.example.dd");
        }
        if (graBannerNum == 2)
        {
            Application.OpenURL("https://store.example/apps/details?id=com.example.sg");
        }
    }
}
