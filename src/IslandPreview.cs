/*
 * Spins the object about its local Y axis at 20 degrees per second.
 */
using UnityEngine;

public class IslandPreview : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        Vector3 curRot = transform.localRotation.eulerAngles;
        curRot.y += Time.deltaTime * 20f;
        transform.localRotation = Quaternion.Euler(curRot);
    }
}
