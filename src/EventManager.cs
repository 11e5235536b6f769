using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the event that Manager drew for an area, then gives its love points on the result scene.
/// </summary>
public class EventManager : MonoBehaviour {
    public Entity_EventList entityEventList;
    public int addlovePoint;
    public Text messageText;
    public GameObject reviweButton;
    public GameObject reviweButtonBonus;
    Manager manager;

    void Awake(){
        manager = GameObject.Find("Manager").GetComponent<Manager>();
    }

    public void EventStart(){
        manager.sceneChange(2);
        // eventID is looked up in every sheet, since a debugID may name an event of any area.
        foreach (Entity_EventList.Sheet sheet in entityEventList.sheets){
            foreach (Entity_EventList.Param param in sheet.list){
                if (param.eventID == manager.eventNum){
                    messageText.text = param.info;
                }
            }
        }
    }

    public void EventEnd(){
        manager.sceneChange(3);
        // GaugeEvent reads lovePoint before the addition.
        manager.GaugeEvent(addlovePoint);
        int levelBefore = manager.playerLevel;
        manager.lovePoint += addlovePoint;
        if (manager.lovePoint > manager.lovePointMax){
            manager.lovePoint = manager.lovePointMax;
        }
        while (manager.lovePoint >= manager.nextPoint && manager.playerLevel < manager.playerLevelMax){
            manager.playerLevel += 1;
            manager.LevelUpComboCheck();
        }
        if (manager.playerLevel > levelBefore){
            manager.LvupEffect();
        }
        manager.SaveState();
    }
}
