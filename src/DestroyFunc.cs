/*
 * Public methods that destroy either this object or its parent.
 */
using UnityEngine;

public class DestroyFunc : MonoBehaviour
{
    public void OwnDestroy() {
        Destroy(gameObject);
    }

    public void ParentDestroy() {
        Destroy(transform.parent.gameObject);
    }
}
