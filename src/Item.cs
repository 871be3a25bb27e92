/*
 * A breakable item: its pieces stay kinematic until the whole first touches a "floor" object. Then
 * the whole freezes and the pieces burst apart.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    bool destroyed;
    void Start()
    {

        foreach (Transform t in transform)
        {
            t.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // destroyed makes the break happen only once, even if further floor contacts follow.
        if (!destroyed && collision.gameObject.tag == "floor")
        {
            destroyed = true;
            GetComponent<Rigidbody>().isKinematic = true;

            foreach (Transform t in transform)
            {
                t.GetComponent<Rigidbody>().isKinematic = false;
                // Each piece gets explosion force 50 from the item's center, with radius 10.
                t.GetComponent<Rigidbody>().AddExplosionForce(50, transform.position, 10);
            }
        }
    }
}
