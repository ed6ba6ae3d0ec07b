/*
 * Loads LoginScene as soon as the first scene starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstScene :  MonoBehaviour
{
    void Start () {
        SceneManager.LoadScene("LoginScene");
    }
}
