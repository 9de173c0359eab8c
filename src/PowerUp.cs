/*
 * On contact with a Player, raises each floater under it by 3 displacement and then removes
 * itself.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            floater[] floaters = other.GetComponentsInChildren<floater>();
            foreach(floater flo in floaters)
            {
                flo.displacement += 3;
            }
            Destroy(gameObject);
        }
    }
}
