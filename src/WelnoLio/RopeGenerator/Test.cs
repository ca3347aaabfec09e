/*
 * Builds one rope at runtime from an empty object at the origin, a material using the Diffuse
 * shader, an eight-sided cylinder mesh generator and a RopeGenerator set to length 12.
 */
using WelnoLio.RopeGenerator;
using WelnoLio.RopeGenerator.MeshGenerator;
using UnityEngine;

namespace WelnoLio.RopeGenerator
{
    public class Test : MonoBehaviour 
    {
	    // Use this for initialization
	    void Start () 
        {
            GameObject go = new GameObject("MyTestRope");
            go.transform.localPosition = new Vector3(0f, 0f, 0f);

            Material mat = new Material(Shader.Find("Diffuse"));

            RopeMeshGenerator ropeMesh = new RopeMeshCylinderGenerator { Sides = 8 };
            RopeGenerator generator = new RopeGenerator(ropeMesh, mat, go);
            generator.Length = 12f;
            generator.MakeOne();
	    }
    }
}
