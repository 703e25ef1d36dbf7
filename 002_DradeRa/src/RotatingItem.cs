using UnityEngine;

public class RotatingItem : MonoBehaviour
{

    public float rotationSpeed = 30f;
    Transform _transform;
    Vector3 _rotationEuler;


    // Start is called before the first frame update
    void Start()
    {
        _transform = GetComponent<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Unscaled time keeps the spin going when timeScale is zero during loading.
        _rotationEuler += Vector3.forward * (rotationSpeed * Time.unscaledDeltaTime);
        _transform.rotation = Quaternion.Euler(_rotationEuler);
    }
}
