/*
 * On the first collision with a rigidbody, connects this joint to it and makes its own body
 * non-kinematic; later collisions are ignored.
 */
using UnityEngine;

public class AttachJointOnCollision : MonoBehaviour {

    private ConfigurableJoint joint;
    private bool attached;

    void Awake()
    {
        joint = GetComponent<ConfigurableJoint>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody != null && !attached)
        {
            joint.connectedBody = collision.rigidbody;
            rigidbody.isKinematic = false;
            attached = true;
        }
    }
}
