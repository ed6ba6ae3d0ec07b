/*
 * Starts a plant's mesh animation on Start. For mature plants, it also switches to the idle clip
 * once the grow clip finishes.
 */
using UnityEngine;
using FSG.MeshAnimator;

public class PlantBase : MonoBehaviour
{
    [SerializeField] private bool IsMature;
    
    // 动画组件
    private MeshAnimator _meshAnimator;
    
    void Awake()
    {
        _meshAnimator = GetComponent<MeshAnimator>();
    }

    void Start()
    {
        
        // 动画组件
        if (_meshAnimator != null)
        {
            _meshAnimator.Play();
            if (IsMature)
            {
                _meshAnimator.OnAnimationFinished += OnPlayMatureAni;
            }
        }
    }

    private void OnPlayMatureAni(string anim)
    {
        // Only the end of the grow clip triggers idle; other clips that finish are ignored.
        if (anim == "grow")
        {
            _meshAnimator.Play("idle");
        }
    }
}
