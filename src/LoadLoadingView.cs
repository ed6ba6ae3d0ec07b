/*
 * Loads "LoadingSence" in the background while processValue climbs toward the load progress.
 * Activation is held back until the counter reaches 1, so the scene switches only after the
 * counter finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadLoadingView : LayerBase
{
    [SerializeField]
    private Slider slider;
    public float processValue = 0;

    protected override void InitUI()
    {
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        float maxSpeed = 0.03f;

        AsyncOperation op = SceneManager.LoadSceneAsync("LoadingSence");
        op.allowSceneActivation = false;

        // Unity stops progress at 0.9 while activation is held. From about 0.9 the final loop
        // needs roughly four more steps of 0.03 to pass 1.
        while (op.progress < 0.9f)
        {
            while (processValue < op.progress)
            {
                processValue += maxSpeed;
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        while (processValue < 1f)
        {
            processValue += maxSpeed;
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("LoadLoading --> Loaded");

        op.allowSceneActivation = true;
    }
}
