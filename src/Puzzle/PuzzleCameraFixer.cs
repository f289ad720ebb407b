/*
 * In Awake, picks the CameraValues entry whose aspect ratio is closest to the screen's and applies
 * its orthographic size and position. Example: 1920x1080 gives about 1.78, so with entries at 1.33
 * and 1.78 the second is used. On a tie the earlier entry is kept, and at least one entry is
 * needed.
 */
using UnityEngine;

namespace Puzzle{
public class PuzzleCameraFixer : MonoBehaviour {

    public CameraValues[] cameraValues;

    Camera cam;
    void Awake()
    {
        cam = GetComponent<Camera>();
        ConfigureCamera();
    }

    void Start () 
    {
    }
    
    void ConfigureCamera()
    {
        float aspectRatio = (float)Screen.width / Screen.height;
        Debug.Log("Aspect ratio: " + aspectRatio);

        int index = 0;
        float minDif = int.MaxValue;

        for(int i = 0; i < cameraValues.Length; i++)
        {
            float dif = Mathf.Abs(cameraValues[i].aspectRatio - aspectRatio);
            if(minDif > dif)
            {
                minDif = dif;
                index = i;
            }
        }

        cam.orthographicSize = cameraValues[index].size;
        transform.position = cameraValues[index].position;
        Debug.Log("Using configuration: " + cameraValues[index].name);
    }
}
}
