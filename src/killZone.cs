/*
 * A trigger that calls die() on any Player-tagged object entering; that object must have a
 * PlayerDie component.
 */
using UnityEngine;

using UnityEngine.SceneManagement;



public class killZone : MonoBehaviour

{

    private void OnTriggerEnter(Collider collision)

    {



        if (collision.gameObject.tag == "Player")

        {

            collision.gameObject.GetComponent<PlayerDie>().die();

        }

    }

}
