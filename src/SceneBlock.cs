using static AutoConfig;
using UnityEngine;

/// <summary>
/// Base for every scene block. Awake runs OnAwake and then SetBlockType, so _blockType is set
/// before other objects' Start methods read it. Start runs OnStart, then the create animation, then
/// InitBlock.
/// </summary>
public abstract class SceneBlock : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until SetIndex is called.
    /// </summary>
    protected int _index = -1;
    protected int _blockId;
    protected eBlockType _blockType = eBlockType.Empty;
    protected bool _newBlock;
    protected Animator _animator;

    private void Awake()
    {
        OnAwake();
        SetBlockType();
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        OnStart();
        PlayCreateAnimation();
        InitBlock();
    }

    protected virtual void OnAwake()
    {

    }

    protected virtual void OnStart()
    {

    }

    protected abstract void SetBlockType();

    protected abstract void InitBlock();

    public int GetIndex()
    {
        return _index;
    }

    public int GetBlockId()
    {
        return _blockId;
    }

    public eBlockType GetBlockType()
    {
        return _blockType;
    }

    public bool IsPlantBlock()
    {
        return _blockType == eBlockType.Plant;
    }

    public string GetBlockTypeName()
    {
        return System.Enum.GetName(typeof(eBlockType), _blockType);
    }

    public void SetIndex(int index)
    {
        _index = index;
    }

    public void SetBlockId(int blockId)
    {
        _blockId = blockId;
    }

    /// <summary>
    /// Only has an effect if it is called before this block's Start, because PlayCreateAnimation
    /// runs once there.
    /// </summary>
    public void IsNewBlock(bool isNew)
    {
        _newBlock = isNew;
    }

    /// <summary>
    /// Needs both the flag and an Animator on this object; otherwise nothing plays.
    /// </summary>
    private void PlayCreateAnimation()
    {
        if (_newBlock && _animator != null)
        {
            _animator.Play("BlockCreate");
        }
    }
}
