// Stand-in for the camera-filter pack's blood image effect: nothing is drawn, it keeps its HoleSize.
using UnityEngine;

public class CameraFilterPack_Vision_Blood_Fast : MonoBehaviour
{
    public float HoleSize = 1;
}
