/*
 * Its constructor, Start and Update are empty, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class UIRank : MonoBehaviour
{
    public UIRank()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }
}
