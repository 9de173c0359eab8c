/*
 * Reshapes a water mesh every frame so each vertex follows the wave height at its world x and z,
 * then rebuilds normals for lighting.
 */
using UnityEngine;

public class WaterManager : MonoBehaviour

{

    public MeshFilter meshFilter;

    void Start()

    {

        

    }



    void Update()

    {



        Vector3[] vertices = meshFilter.mesh.vertices;



        for (int i = 0; i < vertices.Length; i++)

        {

            // The world position is this object's position plus the scaled local offset, without
            // applying rotation.
            vertices[i].y = WaveManager.instance.GetWaveHeight(transform.position.x + vertices[i].x * transform.localScale.x, transform.position.z + vertices[i].z * transform.localScale.z);



        }



        meshFilter.mesh.vertices = vertices;

        meshFilter.mesh.RecalculateNormals();

    }

}
