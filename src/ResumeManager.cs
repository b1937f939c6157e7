/*
 * Sends the game straight back to the title scene when this scene starts.
 */
using UnityEngine;
using SimpleJSON;

public class ResumeManager : MonoBehaviour
{
    void Start()
    {
        Extern.GoTitleScene();
    }

    void Update()
    {
    }
}
