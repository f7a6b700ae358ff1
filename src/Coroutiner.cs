using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
/// <summary>
/// Runs a coroutine from code that is not a MonoBehaviour by creating a separate "Coroutiner"
/// GameObject for each call.
/// </summary>
public class Coroutiner
{
public Coroutiner ()
{
}
// Public
public static Coroutine StartCoroutine(IEnumerator iterationResult)
    {
    GameObject runner = new GameObject ("Coroutiner");
    CoroutinerInstance slave = runner.AddComponent<CoroutinerInstance>();
    return slave.ProcessWork (iterationResult);
    }
}
public class CoroutinerInstance : MonoBehaviour
{
// For handling multiple scenes
void Awake ()
    {
    // Keeps the runner alive across scene loads, so the work is not cut off by a scene change.
    DontDestroyOnLoad (this);
    }
// Public
public Coroutine ProcessWork (IEnumerator iterationResult)
    {
    return StartCoroutine (DestroyWhenComplete (iterationResult));
    }
// Iterator. Using an iterator block so this code can execute in its own time.
// In a normal method i.e. 'void Method()' the method call has to complete in that 'frame'.
public IEnumerator DestroyWhenComplete (IEnumerator iterationResult)
    {
    yield return StartCoroutine (iterationResult);
    // Runs only after the wrapped coroutine ends, so a coroutine that never finishes leaves its
    // GameObject behind.
    Destroy (gameObject);
    }
}
