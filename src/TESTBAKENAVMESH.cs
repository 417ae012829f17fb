/*
 * Rebuilds the NavMesh surface whenever the bake flag is ticked, clearing the flag first so each
 * tick bakes only once.
 */
using UnityEngine;
using UnityEngine.AI;

public class TESTBAKENAVMESH : MonoBehaviour
{
    public bool bake;
    public NavMeshSurface mesh;
    void Update()
    {
        if(bake)
        {
            bake = false;
            mesh.BuildNavMesh();
        }
    }
}
