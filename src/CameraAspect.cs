/*
 * Sets the attached camera's aspect ratio once at start to WIDTH divided by HEIGHT, so the
 * defaults give 1920 / 1080 ≈ 1.78 on every platform.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour
{
    public float WIDTH = 1920;
    public float HEIGHT = 1080;

    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            this.GetComponent<Camera>().aspect = WIDTH / (float)HEIGHT;
        }
        else
        {
            this.GetComponent<Camera>().aspect = WIDTH / (float)HEIGHT;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
