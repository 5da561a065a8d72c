/*
 * Fades a black overlay once at scene start: a coroutine counts from 1 to 0, setting the image
 * alpha from the curve each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class black_screen : MonoBehaviour
{
    public float speed = 0.1f;
    public Image img;

    public AnimationCurve curve;

    float t;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn(){
        float t = 1;

        while(t > 0.0f){
            // Speed 0.1 gives about 10 seconds.
            t -= Time.deltaTime * speed;
            float a = curve.Evaluate(t);
            img.color = new Color(0.0f, 0.0f, 0.0f, a);
            yield return 0;
        }
    }
}
