using UnityEngine;
using UnityEngine.UI;

public class Spinner : MonoBehaviour
{
    public RectTransform Progress;
    public float RotationSpeed = 100;

    // Update is called once per frame
    void Update()
    {
        // Degrees per second about Z; 100 is one turn in 3.6 seconds.
        Progress.transform.Rotate(0,0,RotationSpeed* Time.deltaTime);
    }
}
