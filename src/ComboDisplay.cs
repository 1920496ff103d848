/*
 * Shows the names pushed since the last Clear on one line joined by " + ", e.g. Push("Ollie") then
 * Push("Kickflip") shows "Ollie + Kickflip".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboDisplay : MonoBehaviour
{
    public Text text;
    private readonly List<string> names = new List<string>();

    void Awake()
    {
        text.text = "";
    }

    public void Push(string name)
    {
        names.Add(name);
        text.text = string.Join(" + ", names);
    }

    public void Clear()
    {
        names.Clear();
        text.text = "";
    }
}
