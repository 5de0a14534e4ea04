/*
 * Holds a parameterless delegate that Call invokes, so a UI event can run whichever method was
 * assigned.
 */
using UnityEngine;

public class UIMethodCall : MonoBehaviour
{
    public delegate void Method();

    GameManager gm;
    CharacterSelector cs;

    public Method method;


    void Start()
    {
        gm = FindObjectOfType<GameManager>();
        cs = gm.GetComponent<CharacterSelector>();
    }

    public void Call()
    {
        method.Invoke();
    }

}
