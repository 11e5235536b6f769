/*
 * Fits the camera viewport to a fixed height-to-width ratio of 1.775 by adding bars, then removes
 * this component. Example: a 1536×2048 screen gives 1.333, so the viewport is 0.751 wide and
 * starts at x 0.124; taller screens get bars above and below instead.
 */
using UnityEngine;

public class UICamera : MonoBehaviour {

    void Awake () {
        // シーン上のUI用カメラを取得
        Camera uiCamera = gameObject.GetComponent<Camera> ();
 
        // アスペクト比
        float aspect = 1.775f;
 
        // スクリーンアスペクト
        float screenAspect = (float)Screen.height / (float)Screen.width;
 
        if (aspect > screenAspect) {
            // スクリーンが細長い場合
            // カメラのスクリーンサイズを計算し、カメラのRectに設定
            float scRate = screenAspect / aspect;
            uiCamera.rect = new Rect (
                (1f - scRate) * 0.5f, 0f, // 位置
                scRate, 1f // スクリーンサイズ
            );
        }
        else {
            // スクリーンが太い場合
            float scRate = aspect / screenAspect;
            uiCamera.rect = new Rect (
                0f, (1f - scRate) * 0.5f, // 位置
                1f, scRate // スクリーンの大きさ
            );
        }
        Destroy(this);
    }
 } 
