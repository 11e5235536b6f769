using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: builds the scene that the game's scripts find by name, runs the frames and
/// presses the buttons named on the command line, e.g. `GameStartButton AreaStart_1 EventEnd`,
/// `sceneChange 1` or `InputField=TEXT`.
/// </summary>
public static class Example {
    static Manager manager;
    static EventManager eventManager;

    public static void Main(string[] args){
        Build();
        Report("Start");
        for (int i = 0; i < args.Length; i++){
            string[] button = i + 1 < args.Length && int.TryParse(args[i + 1], out _) ? new[] { args[i], args[++i] } : new[] { args[i] };
            Press(button);
            Report(string.Join(" ", button));
        }
    }

    /// <summary>
    /// Builds the scene with Manager's inspector values and runs its first second.
    /// </summary>
    public static Manager Build(){
        PlayerLoop.Reset();
        foreach (string name in new[] { "Message", "Title", "Menu", "Result", "Header", "ReviewButton", "ReviewBonusButton" }){
            new GameObject(name);
        }
        Add<Image>("GraBannerButton");
        Add<Image>("HeartGauge");
        Add<Text>("LevelNumText");
        Add<Text>("PointNumText");
        Add<Text>("SampleName");
        Add<InputField>("InputField");
        Add<Camera>("Camera").gameObject.AddComponent<UICamera>();

        SoundManager soundManager = Add<SoundManager>("SoundManager");
        soundManager.gameObject.AddComponent<AudioSource>();
        soundManager.bgm = Enumerable.Range(0, 2).Select(i => new AudioClip { name = "bgm" + i }).ToArray();
        soundManager.se = Enumerable.Range(0, 4).Select(i => new AudioClip { name = "se" + i }).ToArray();

        eventManager = Add<EventManager>("EventManager");
        eventManager.gameObject.AddComponent<SpriteRenderer>();
        // Loaded into the inspector field, as Unity loads the asset.
        string eventList = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "EventList.json"));
        eventManager.entityEventList = JsonSerializer.Deserialize<Entity_EventList>(eventList, new JsonSerializerOptions { IncludeFields = true });
        eventManager.messageText = Add<Text>("MessageText");
        eventManager.reviweButton = GameObject.Find("ReviewButton");
        eventManager.reviweButtonBonus = GameObject.Find("ReviewBonusButton");

        manager = Add<Manager>("Manager");
        manager.areaLv = new[] { 1, 3, 6, 10, 15 };
        for (int i = 1; i <= manager.areaLv.Length; i++){
            new GameObject("AreaButton" + i);
        }
        manager.lovePointMax = 9999;
        manager.playerLevelMax = 20;
        manager.effectRatio = 5;
        manager.AdNum = 3;
        manager.playerName = "玩家";
        manager.graBannerImg = Enumerable.Range(0, 3).Select(i => new Sprite { name = "banner" + i }).ToArray();
        manager.heartEf = Prefab("HeartEf");
        manager.flashEf = Prefab("FlashEf");
        manager.pointEf = Prefab("PointEf");
        manager.pointEf.AddComponent<PointEf>().heartEf = manager.heartEf;
        PlayerLoop.Run(1f);
        return manager;
    }

    /// <summary>
    /// Presses a button: a public method of Manager or EventManager, with its int argument if it takes
    /// one; or types into the name field. Then runs a few seconds.
    /// </summary>
    public static void Press(params string[] button){
        if (button[0].StartsWith("InputField=")){
            GameObject.Find("InputField").GetComponent<InputField>().text = button[0].Substring("InputField=".Length);
        }else{
            MethodInfo method = typeof(Manager).GetMethod(button[0]) ?? typeof(EventManager).GetMethod(button[0]);
            if (method == null){
                throw new ArgumentException("There is no button " + button[0]);
            }
            object[] argument = button.Length > 1 ? new object[] { int.Parse(button[1]) } : null;
            method.Invoke(method.DeclaringType == typeof(Manager) ? manager : eventManager, argument);
        }
        PlayerLoop.Run(5f);
    }

    static void Report(string step){
        string panel = string.Join("+", new[] { "Title", "Menu", "Message", "Result", "Header" }.Where(p => GameObject.Find(p) != null));
        string areas = GameObject.Find("Menu") == null ? "" : " areas " + string.Join(",", Enumerable.Range(1, 5).Where(i => GameObject.Find("AreaButton" + i) != null));
        Console.WriteLine("== " + step + ": " + panel + areas + " | level " + manager.playerLevel
            + " | header " + Find<Text>("LevelNumText").text + " " + Find<Text>("PointNumText").text
            + " | gauge " + Find<Image>("HeartGauge").fillAmount.ToString("0.00")
            + " | message " + eventManager.messageText.text + " | " + Find<Text>("SampleName").text);
    }

    public static T Find<T>(string name) where T : Component {
        return GameObject.Find(name).GetComponent<T>();
    }

    static T Add<T>(string name) where T : Component, new(){
        return new GameObject(name).AddComponent<T>();
    }

    // A prefab stays out of the running scene until Instantiate copies it.
    static GameObject Prefab(string name){
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<SpriteRenderer>();
        PlayerLoop.objects.Remove(prefab);
        return prefab;
    }
}
