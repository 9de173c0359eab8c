/*
 * Once the box sinks below y -5, replaces it with the loot object at the same position and
 * rotation.
 */
using UnityEngine;

public class LootBox : MonoBehaviour
{
    public GameObject loot;

    void Start()
    {
       
    }

    void Update()
    {
        if(transform.position.y < -5)
        {
            Instantiate(loot, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }

   
}
