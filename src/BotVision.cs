/*
 * Relays Player trigger entries and exits from one sight collider to BotControler. It passes its
 * id on entry and the negated id on exit, so sightBox can set or clear the matching flag.
 */
using UnityEngine;

public class BotVision : MonoBehaviour
{
    public BotControler controler;
    public int id;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            controler.sightBox(id,  other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            controler.sightBox(-id, other.gameObject);
        }
    }
}
