/*
 * Plays the idle clip once this guide NPC starts.
 */
using UnityEngine;

//引导页NPC
public class SceneGuideNpc : MonoBehaviour
{
    private Animation _animation;

    private void Awake()
    {
        // Fetched in Awake so the Animation is ready when Start plays idle.
        _animation = GetComponent<Animation>();
    }

    private void Start()
    {
        _animation.Play("idle");
    }
}
