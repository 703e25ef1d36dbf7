using UnityEngine;

public class DestructiblePiece : MonoBehaviour
{
    private Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
        // Pieces without a Rigidbody have nothing to settle, so the helper removes itself.
        if (!TryGetComponent(out rb))
        {
            Destroy(this);
            return;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // On first touching terrain the piece freezes in place by dropping its physics and
        // collider.
        if (collision.collider.tag == "Terrain")
        {
            // Comnvert to static model
            Destroy(rb);
            Destroy(GetComponent<Collider>());
            Destroy(this);
        }
    }
}
