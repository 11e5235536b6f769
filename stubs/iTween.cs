// Stand-in for iTween, a Unity plug-in that no registry serves: Hash, MoveTo, ShakeScale and
// ColorTo, each tweening on the player loop's simulated time.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens run as coroutines on an iTween component added to the target and step on PlayerLoop time.
/// Of the hash, only x, y, time and easetype are read, and only linear and easeInCubic easing
/// exist, where iTween has many more.
/// </summary>
public class iTween : MonoBehaviour {
    public enum EaseType {
        linear,
        easeInCubic
    }

    public static Hashtable Hash(params object[] args){
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2){
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args){
        Vector3 from = target.transform.position;
        float x = Convert.ToSingle(args["x"]);
        float y = Convert.ToSingle(args["y"]);
        Tween(target, Convert.ToSingle(args["time"]), (EaseType)args["easetype"], t =>
            target.transform.position = new Vector3(from.x + (x - from.x) * t, from.y + (y - from.y) * t, from.z));
    }

    // The scale shakes by up to x and y, fading out to the scale it started from.
    public static void ShakeScale(GameObject target, Hashtable args){
        Vector3 scale = target.transform.localScale;
        float x = Convert.ToSingle(args["x"]);
        float y = Convert.ToSingle(args["y"]);
        Tween(target, Convert.ToSingle(args["time"]), EaseType.linear, t =>
            target.transform.localScale = new Vector3(
                scale.x + x * (1f - t) * UnityEngine.Random.Range(-1f, 1f),
                scale.y + y * (1f - t) * UnityEngine.Random.Range(-1f, 1f), scale.z));
    }

    public static void ColorTo(GameObject target, Color color, float time){
        SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();
        Color from = renderer.color;
        Tween(target, time, EaseType.linear, t => renderer.color = new Color(
            from.r + (color.r - from.r) * t, from.g + (color.g - from.g) * t,
            from.b + (color.b - from.b) * t, from.a + (color.a - from.a) * t));
    }

    static void Tween(GameObject target, float time, EaseType easeType, Action<float> apply){
        target.AddComponent<iTween>().StartCoroutine(Run(time, easeType, apply));
    }

    static IEnumerator Run(float time, EaseType easeType, Action<float> apply){
        float start = PlayerLoop.time;
        float t = 0f;
        while (t < 1f){
            yield return null;
            t = Math.Min((PlayerLoop.time - start) / time, 1f);
            apply(easeType == EaseType.easeInCubic ? t * t * t : t);
        }
    }
}
