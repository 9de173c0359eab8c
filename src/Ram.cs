using UnityEngine;

public class Ram : MonoBehaviour
{

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Smack");
        floater floa = other.gameObject.GetComponent<floater>();
        if (floa != null)
        {
            // Subtracting -0.5 adds 0.5, so a ram raises the floater's displacement.
            floa.displacement -= -0.5f;
            Debug.Log("Bang");
        }
    }
}
