/*
 * Logs each trigger entry and, when the entering object itself carries a floater, lowers that
 * floater's displacement.
 */
using UnityEngine;

public class Ram : MonoBehaviour
{

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Smack");
        // Only the collider's own object is searched, not its children as in PowerUp.
        floater floa = other.gameObject.GetComponent<floater>();
        if (floa != null)
        {
            // A ram lowers the floater's displacement by 0.5.
            floa.displacement -= 0.5f;
            Debug.Log("Bang");
        }
    }
}
