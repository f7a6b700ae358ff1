using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of open panels: each panel is pushed when it opens and popped when it closes, so the
/// top is the panel in front. Lives on a manager template that SingletonManager instantiates (tag
/// "Stack") and survives scene loads.
/// </summary>
public class StackManager : MonoBehaviour
{
    public static StackManager instance;
    Stack<GameObject> panels = new Stack<GameObject>();

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Push(GameObject panel)
    {
        panels.Push(panel);
    }

    // An empty stack gives null, which Destroy ignores.
    public GameObject Pop()
    {
        return panels.Count == 0 ? null : panels.Pop();
    }

    public GameObject Peek()
    {
        return panels.Count == 0 ? null : panels.Peek();
    }
}
