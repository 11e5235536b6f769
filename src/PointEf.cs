/*
 * Animates one flying point marker. On Start it moves the object toward (2, 4) with a cubic
 * ease-in over one second, shakes its scale and tints it red over 1.5 s. After one second a
 * coroutine plays a sound, spawns a short-lived heart just above the marker, refreshes the
 * Manager's header text and destroys the marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointEf : MonoBehaviour {
	public GameObject heartEf;
    Manager manager;
    SoundManager soundManager;
    // Use this for initialization
    void Start() {
        manager = GameObject.Find("Manager").GetComponent<Manager>();
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();


        iTween.MoveTo(this.gameObject, iTween.Hash(
            "x", 2, "y", 4,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeInCubic));

        iTween.ShakeScale(this.gameObject, iTween.Hash(
            "x", 0.5f, "y", 0.5f, 
            "time", 1.0f,
            "easetype", iTween.EaseType.easeInCubic));

        iTween.ColorTo(this.gameObject, Color.red, 1.5f);
        StartCoroutine("HeartEffect");
    }
    IEnumerator HeartEffect(){
        yield return new WaitForSeconds(1);
        soundManager.SEPlay(2);
        GameObject InstClone = Instantiate(heartEf, new Vector2(transform.position.x, transform.position.y + 0.4f), transform.rotation) as GameObject;
        Destroy(InstClone, 0.6f);
        manager.HeaderTextReload();
        Destroy(this.gameObject);
    }
}
