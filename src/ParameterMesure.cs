/*
 * Measures the speed of the selected object from its movement each frame, smooths it over a short
 * window of samples, and draws the object's name and the averaged speed in two on-screen buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ParameterMesure : MonoBehaviour
{
    public GameObject[] obj;
    public int currentIndex;
    public GameObject currentObj { get { return obj[currentIndex]; } }

    // for calculate speed
    public Vector3 pre;
    public float speed;
    public Queue<float> speedQueue = new Queue<float>();


    void Start()
    {

    }

    void Update()
    {
        if (obj.Length == 0) return;

        float dis = Vector3.Distance(pre, currentObj.transform.position);
        // Distance per frame over deltaTime gives units per second, and 3.6 turns metres per
        // second into km/h: 0.5 units in 1/60 s is 30 per second, shown as 108.
        speed = dis / Time.deltaTime * 3.6f;
        pre = currentObj.transform.position;

        speedQueue.Enqueue(speed);
        // Keeps about a fifth of a second of samples, and always the newest: at 60 fps, 12 values
        // are averaged.
        if (speedQueue.Count > 1 && speedQueue.Count > 1f / Time.deltaTime / 5f)
            speedQueue.Dequeue();
    }

    void OnGUI()
    {
        if (obj.Length == 0) return;

        Rect r = new Rect(10, 10, 200, 30);
        GUI.Button(r, currentObj.name);
        r.y += 30;
        // Shows the rounded mean of the queued samples, so a single spiky frame barely moves the
        // displayed value.
        GUI.Button(r, Mathf.Round(speedQueue.Average()).ToString() + "km");
    }

}
