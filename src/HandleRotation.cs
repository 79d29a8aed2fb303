using UnityEngine;

/// <summary>
/// Spins the handle through one full turn each time it is enabled, then turns itself off.
/// </summary>
public class HandleRotation : MonoBehaviour
{
    Transform Tr;
    bool HasRotated;

    void Start()
    {
        Tr = GetComponent<Transform>();
        this.enabled = false;
    }

    void Update()
    {
        Tr.Rotate(0, 0, 400 * Time.deltaTime);
        // Only after passing 180 degrees can the angle's wrap past 360 end the spin, so a start
        // near 0 does not stop it at once.
        if (Tr.eulerAngles.z > 180)
        {
            HasRotated = true;
        }
        if (Tr.eulerAngles.z < 180 && HasRotated)
        {
            Tr.eulerAngles = new Vector3(0, 0, 0);
            HasRotated = false;
            this.enabled = false;
        }
    }
}
