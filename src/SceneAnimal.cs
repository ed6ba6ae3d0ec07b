using MEvent;
using UnityEngine;

/// <summary>
/// A farm animal (the Chicken and Cattle prefabs). Its row in the animal table is the one named after the
/// prefab. As with the plant table's stage times, each time is how long it takes to grow into that stage
/// from the one before: spawned (Invalid, no stage yet), childTime later a Child, youthTime later a Youth,
/// adultTime later an Adult. An adult has its produce ready breedTime after it grew up or was last collected
/// (ChickenBreed, with its id); the player walking into it then takes dropNum of dropItem into the backpack
/// (CollectEggs, with its id). Time is counted in fixed steps, as TimerManager counts it.
/// </summary>
public class SceneAnimal : MonoBehaviour
{
    private int _id;
    private AutoConfig.o_config_animal _config;
    private AutoConfig.eAnimalState _state = AutoConfig.eAnimalState.Invalid;
    // Fixed steps left until the next stage, or (adult) until the produce is ready.
    private int _steps;
    private bool _produceReady;

    private void Awake()
    {
        // Registered in Awake so the id exists right after Instantiate.
        _id = Singleton<AnimalManager>.Instance.RegisterAnimal(this);
    }

    private void Start()
    {
        // The name is read here, after Instantiate has named the clone "Chicken(Clone)".
        var prefabName = gameObject.name.Replace("(Clone)", "");
        foreach (var config in Singleton<AutoConfig>.Instance.o_config_animal_map.Values)
        {
            if (config.name == prefabName)
            {
                _config = config;
                _steps = GetWaitSteps();
                return;
            }
        }
        Debug.LogWarning("No animal row named " + prefabName);
    }

    private void FixedUpdate()
    {
        // Without a row the animal never grows; with the produce ready it waits to be collected.
        if (_config == null || _produceReady || --_steps > 0)
        {
            return;
        }

        if (_state == AutoConfig.eAnimalState.Adult)
        {
            _produceReady = true;
            Singleton<EventSystem>.Instance.Fire(eEventType.ChickenBreed, _id);
            return;
        }

        _state++;
        _steps = GetWaitSteps();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_produceReady || other == null || !other.CompareTag("Player"))
        {
            return;
        }

        _produceReady = false;
        _steps = GetWaitSteps();
        Singleton<MoneyMgr>.Instance.AddItem(_config.dropItem, _config.dropNum);
        Singleton<EventSystem>.Instance.Fire(eEventType.CollectEggs, _id);
    }

    private void OnDestroy()
    {
        Singleton<AnimalManager>.Instance.UnRegisterAnimal(_id);
    }

    /// <summary>
    /// The wait from the current stage: growing into the next one, or (adult) the next produce.
    /// </summary>
    private int GetWaitSteps()
    {
        switch (_state)
        {
            case AutoConfig.eAnimalState.Invalid:
                return TimeUtils.GetTimerDelay(_config.childTime);
            case AutoConfig.eAnimalState.Child:
                return TimeUtils.GetTimerDelay(_config.youthTime);
            case AutoConfig.eAnimalState.Youth:
                return TimeUtils.GetTimerDelay(_config.adultTime);
            default:
                return TimeUtils.GetTimerDelay(_config.breedTime);
        }
    }
}
