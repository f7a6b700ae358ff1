/*
 * Holds a serialized friend list and publishes itself as instance in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FBFriendManager : MonoBehaviour
{

    public static FBFriendManager instance;
    public List<FBFriendData> FBFriendsList;


    void Start()
    {
        instance = this;
    }
}
