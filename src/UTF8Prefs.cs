/*
 * A component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class UTF8Prefs : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
