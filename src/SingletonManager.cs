/*
 * Creates the persistent manager objects when a scene starts without them. Awake looks up each
 * manager by its tag (Admob, Firebase, MultiPlayer, Stack, Inapp) and instantiates the assigned
 * prefab only when no tagged object is found, so reloading a scene that holds this script does not
 * duplicate managers kept alive across loads.
 */
using UnityEngine;
using System.Collections;

public class SingletonManager : MonoBehaviour
{
    public GameObject firebaseManagerClone;
    public GameObject multiPlayerManagerClone;
    public GameObject stackManagerClone;
    public GameObject admobManagerClone;
    public GameObject inappManagerClone;

    private void Awake()
    {
        // The lookup only prevents duplicates if the instantiated prefab carries the same tag it
        // is searched by.
        GameObject admob = GameObject.FindGameObjectWithTag("Admob");
        if (admob == null)
        {
            Instantiate(admobManagerClone);
        }

        GameObject firebase = GameObject.FindGameObjectWithTag("Firebase");
        if (firebase == null)
        {
            Instantiate(firebaseManagerClone);
        }

        GameObject multiplayer = GameObject.FindGameObjectWithTag("MultiPlayer");
        if (multiplayer == null)
        {
            Instantiate(multiPlayerManagerClone);
        }

        GameObject stack = GameObject.FindGameObjectWithTag("Stack");
        if (stack == null)
        {
            Instantiate(stackManagerClone);
        }

        GameObject inapp = GameObject.FindGameObjectWithTag("Inapp");
        if (inapp == null)
        {
            Instantiate(inappManagerClone);
        }
    }
}
