/*
 * On start, loads the scene at build index 0, which replaces the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestNavmesh : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadScene(0);
    }
}
